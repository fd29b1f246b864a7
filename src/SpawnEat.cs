/*
 * On the Photon master client, seeds the map with food at start. It then spawns a weighted random
 * droppable item every 0.3 seconds while the item count is under its limit. Every client keeps the
 * count in step through RPCs.
 */
using UnityEngine;

public class SpawnEat : Photon.MonoBehaviour
{
    public int maxItem;
    public int nbrItem;
    public float mapSize;
    public Transform eatSpawnTransform;

    public int nbrMax;
    public int nbrMaxInGame;
    public float timeEachSpawn;
    void Start()
    {
        doSpawn();
        InvokeRepeating("invokeItem", 3, 0.3f);
    }

    void doSpawn()
    {
        if (!PhotonNetwork.isMasterClient)
            return;
        float mS = mapSize / 2;
        for (int i = 0; i < nbrMax; i++)
        {
             // Instantiation data passed to the spawned food: this spawner's name, an int from 0
             // to 7, a sign of +1 or -1, a float from 100 to 200, and two true flags.
             object[] type = new object[] { transform.gameObject.name, Random.Range(0, 8),  Random.Range(0,2) == 0 ? 1 : -1 , Random.Range(100f,200f), true, true};
            Vector2 pos = new Vector2(Random.Range(-mS, mS), Random.Range(-mS, mS));
            // Tries up to 500 new points until a 1×1 box finds no collider. After that the object
            // is placed at the last point, even if it overlaps.
            for (int j = 0; Physics2D.OverlapBox(pos, new Vector2(1, 1), 0) != null && j < 500; j++)
            {
                pos = new Vector2(Random.Range(-mS, mS), Random.Range(-mS, mS));
            } 
           
            PhotonNetwork.InstantiateSceneObject(eatSpawnTransform.name, pos, eatSpawnTransform.rotation,  0, type);
        }
    }

    /// <summary>
    /// Runs only on the master client. Because spawning stops only once nbrItem is greater than
    /// maxItem, the count can reach maxItem + 1.
    /// </summary>
    void invokeItem() {
        if (!PhotonNetwork.isMasterClient ||  nbrItem > maxItem)
            return;
        object[] type = new object[1];
        
        // Weights for the item type are 1 at 25%, 2 at 15%, 3 at 35% and 4 at 25%. Since rand is
        // always between 0 and 99, one branch always sets type[0].
        int rand = Random.Range(0, 100);
        if (rand >= 0 && rand < 25){
            type = new object[] { 1 };
        }else if (rand >= 25 && rand < 40){ 
            type = new object[] { 2 };
        }else if (rand >= 40 && rand < 75){
            type = new object[] { 3 };
        }else if (rand >= 75 && rand < 100){
             type = new object[] { 4 };
         }
        
        if (type[0] != null)
        {
            float mS = mapSize / 2;
            Vector2 pos = new Vector2(Random.Range(-mS, mS), Random.Range(-mS, mS));
            for (int j = 0; Physics2D.OverlapBox(pos, new Vector2(1, 1), 0) != null && j < 500; j++)
            {
                pos = new Vector2(Random.Range(-mS, mS), Random.Range(-mS, mS));
            }

            
            PhotonNetwork.InstantiateSceneObject("droppableItem", pos, eatSpawnTransform.rotation, 0, type);
        }
        // Sent to all clients, including this one, so every copy of nbrItem goes up together.
        photonView.RPC("increaseNbrItem", PhotonTargets.All);
    }

    [PunRPC]
    public void decreaseNbrItem() {
        nbrItem--;
    }

    [PunRPC]
    public void increaseNbrItem()
    {
        nbrItem++;
    }

}
