/*
 * Tracks one active quest chosen from eight fixed quests, keeping its id, progress and active flag
 * in PlayerPrefs. On every menu load the quest table is rebuilt with zero progress. getUserQuest
 * then restores the stored quest and draws it in the menu panel, or picks and saves a random one
 * when none is stored. Gameplay reports progress through questUpdate, which saves after each
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Quest : MonoBehaviour
{
    /// <summary>
    /// valueToRaise is the goal and valueActual the progress; the quest counts as finished once
    /// progress reaches the goal.
    /// </summary>
    public class QuestType
    {
        public int reward;
        public int questId;
        public string questName;
        public string questDescription;
        public bool raiseStats;
        public int valueToRaise;
        public int valueActual;
        public bool questActive;
        public bool questFinished;

        public QuestType(int id,string n , string d , bool raise,int vRaise,int vActu,int r)
        {
            this.questId = id;
            this.questName = n;
            this.questDescription = d;
            this.raiseStats = raise;
            this.valueToRaise = vRaise;
            this.valueActual = vActu;
            this.questActive = true;
            this.reward = r;
        }
    }

    private QuestType[] questsList;

    public QuestType activeQuest;

    private string sceneName;

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }
    
    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        sceneName = scene.name;
        if(scene.name == "menu")
        {
            // Rebuilt on each menu load, so progress survives between scenes only through
            // PlayerPrefs.
            questsList = new QuestType[8];


            questsList[0] = new QuestType(0, "West King", "Kill 5 players", true, 5, 0,100);
            questsList[1] = new QuestType(1, "Battle Mania", "Play 3 match in Battle mode", true, 3, 0 ,50);
            questsList[2] = new QuestType(2, "Master of arena", "Raise 20 scores in Arena", true, 20 , 0 ,25);
            questsList[3] = new QuestType(3, "Alcoholic", "Pick up 50 bottle", true, 50, 0 , 50);
            questsList[4] = new QuestType(4, "Burned", "Kill a player with a flamethrower", true, 1, 0 , 25);
            questsList[5] = new QuestType(5, "Shields up","Pick up 20 shields", true, 20 , 0 , 25);
            questsList[6] = new QuestType(6, "Serial Killer", "Kill 3 players in a row", true, 3, 0 , 150);
            questsList[7] = new QuestType(7, "Special Delivery", "Put 10 Bombs", true, 10, 0, 50);

            getUserQuest();
        }
    }

   

    /// <summary>
    /// Ignored unless idQuest is the active quest. Adds 1 plus forcevalue; with reset, progress
    /// still under the goal drops to 0, so Serial Killer at 1 of 3 goes to 2 and then to 0. The
    /// result is saved without redrawing the panel.
    /// </summary>
    public void questUpdate(int idQuest ,bool reset = false , int forcevalue = 0)//on update uniquement notre quete
    {
        if (activeQuest!=null && activeQuest.questId == idQuest)
        {
            activeQuest.valueActual++;
            activeQuest.valueActual += forcevalue;
            if (reset && activeQuest.valueActual < activeQuest.valueToRaise) activeQuest.valueActual = 0;
            SetUserQuest(activeQuest , true, false);
        }
    }

    // Use this for initialization
    void Start () {
        
    }

    public void getRandomNewQuest()
    {
        // Random.Range with int bounds excludes the maximum, so indexes 0 to 7 can come out.
        QuestType q = questsList[UnityEngine.Random.Range(0, questsList.Length)];

        if (activeQuest == null) SetUserQuest(q , true , true ,true);

    }


    /// <summary>
    /// Stores questActive as "True" whatever isactive is. The panel is redrawn only when the
    /// current scene is menu and inMenu is set.
    /// </summary>
    public void SetUserQuest(QuestType q, bool isactive, bool inMenu, bool newQuest = false)
    {
        Debug.Log("nouvelle quete ?");
        q.questActive = isactive;
        PlayerPrefs.SetInt("questId" , q.questId);
        PlayerPrefs.SetInt("questValue" , q.valueActual);
        PlayerPrefs.SetString("questActive", "True");
        activeQuest = q;
        if (sceneName == "menu")
        {
            if (inMenu) getUserQuest();
        }
    }
    public void getUserQuest()
    {
        Debug.Log(PlayerPrefs.GetString("questActive"));
        // The else branch clears activeQuest first so getRandomNewQuest will assign one. That call
        // saves the quest and, being in the menu, comes back here to draw it.
        if (PlayerPrefs.GetString("questActive") == "True")
        {
            activeQuest = findQuestById(PlayerPrefs.GetInt("questId"));
            activeQuest.valueActual = PlayerPrefs.GetInt("questValue");
            Transform q = GameObject.Find("Menu").transform.Find("menuPlay").Find("panelQuest").Find("quest");

            q.gameObject.SetActive(true);

            q.Find("Panel").Find("info").GetComponent<Text>().text = activeQuest.questDescription;

            if (activeQuest.valueActual < activeQuest.valueToRaise)//quete non complete on montre
            {
                q.Find("titre").GetComponent<Text>().text = activeQuest.questName;
                q.Find("value").GetComponent<Text>().text = activeQuest.valueActual + "/" + activeQuest.valueToRaise;
                q.Find("gold").Find("value").GetComponent<Text>().text = "" + activeQuest.reward;
            }
            else//on montre que la quete est terminé
            {
                // The chest marks a finished quest, and the progress and reward displays are
                // hidden.
                q.Find("chest").gameObject.SetActive(true);
                activeQuest.questFinished = true;
                q.Find("titre").GetComponent<Text>().text = activeQuest.questName;
                q.Find("value").gameObject.SetActive(false);
                q.Find("gold").gameObject.SetActive(false);

            }
        }
        else//aucune quete donc on bloque l'interface
        {
            activeQuest = null;
            GameObject.Find("Menu").transform.Find("menuPlay").Find("panelQuest").Find("quest").gameObject.SetActive(false);


            getRandomNewQuest();
        }
    }

    private QuestType findQuestById(int id)
    {
        foreach (var item in questsList)
        {
            if (item.questId == id) return item;
        }
        return null;
    }


}
