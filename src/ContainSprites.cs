/*
 * Keeps a persistent table of character sprite sets keyed by display name. Awake keeps the object
 * across scene loads, Start pairs each of the 17 inspector arrays with a name, and spriteByName
 * looks a name up.
 */
using UnityEngine;

public class ContainSprites : MonoBehaviour 
{
	public class SpriteInfo
	{
		public Sprite[] spriteList;
		public string displayName;

		public SpriteInfo(Sprite[] _spriteList, string _displayName)
		{
			spriteList=_spriteList;
			displayName=_displayName;
		}
	}
	public Sprite[] spriteList0;
	public Sprite[] spriteList1;
	public Sprite[] spriteList2;
	public Sprite[] spriteList3;
	public Sprite[] spriteList4;
	public Sprite[] spriteList5;
	public Sprite[] spriteList6;
	public Sprite[] spriteList7;
	public Sprite[] spriteList8;
	public Sprite[] spriteList9;
	public Sprite[] spriteList10;
	public Sprite[] spriteList11;
	public Sprite[] spriteList12;
	public Sprite[] spriteList13;
	public Sprite[] spriteList14;
	public Sprite[] spriteList15;
	public Sprite[] spriteList16;
	public SpriteInfo[] spriteInfo;

	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Searches linearly with an exact, case-sensitive match, and duplicates return the first hit.
	/// An unknown name falls back to entry 0. The table is built in Start, so lookups depend on
	/// Start having run.
	/// </summary>
	public Sprite[] spriteByName(string displayName)
	{
		foreach(SpriteInfo s in spriteInfo)
		{
			if(s.displayName==displayName)
				return s.spriteList;
		}
		return this.spriteInfo[0].spriteList;
	}

	void Start()
	{
		// Index order matters: entry 0, Cowboy, is what spriteByName returns for any unknown name.
		spriteInfo=new SpriteInfo[17];
		spriteInfo[0]=new SpriteInfo(this.spriteList0,"Cowboy");
		spriteInfo[1]=new SpriteInfo(this.spriteList1,"Sheriff");
		spriteInfo[2]=new SpriteInfo(this.spriteList2,"Iroquois");
		spriteInfo[3]=new SpriteInfo(this.spriteList3,"Captain");
		spriteInfo[4]=new SpriteInfo(this.spriteList4,"Marshal");
		spriteInfo[5]=new SpriteInfo(this.spriteList5,"Rancher");
		spriteInfo[6]=new SpriteInfo(this.spriteList6,"Poker Player");
		spriteInfo[7]=new SpriteInfo(this.spriteList7,"Peasant");
		spriteInfo[8]=new SpriteInfo(this.spriteList8,"Trapper");
		spriteInfo[9]=new SpriteInfo(this.spriteList9,"Desperados");
		spriteInfo[10]=new SpriteInfo(this.spriteList10,"Prisoner");
		spriteInfo[11]=new SpriteInfo(this.spriteList11,"Calamity Jane");
		spriteInfo[12]=new SpriteInfo(this.spriteList12,"Sioux");
		spriteInfo[13]=new SpriteInfo(this.spriteList13,"Apache");
		spriteInfo[14]=new SpriteInfo(this.spriteList14,"Mexican Woman");
		spriteInfo[15]=new SpriteInfo(this.spriteList15,"Waitress");
		spriteInfo[16]=new SpriteInfo(this.spriteList16,"Cactus");
	}
}
