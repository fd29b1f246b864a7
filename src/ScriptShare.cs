/*
 * Runs one networked match scene in a Photon room. On Awake it gets the persistent Stats, Quest
 * and PlayerInfo components, scans the map into a walkable grid and schedules repeating UI updates
 * according to typeGame. Photon RPCs (majPlayer, majPlayerInfoMenu, majPlayerInfo) keep the
 * remaining-player count and a per-name life list matched on every client, and builtMenuScore and
 * majScoreMenu copy that list onto the scoreInfoLife panel. When testVictory, concede or a
 * majPlayer call with gameover set ends the match, calcRankAndCoin moves points and rank into
 * Stats and panelEnd animates the result bar.
 */
using UnityEngine;
using System.Collections.Generic;
using NesScripts.Controls.PathFind;
using System.Collections;
using UnityEngine.UI;
using System;

public class ScriptShare : Photon.PunBehaviour
{
    public Transform leaderboard;
    public Transform menuExit;
    public Transform camTransform;
    /// <summary>
    /// Mode switch: 0 and 2 run the life panel and victory checks, 1 runs the score leaderboard,
    /// and only 0 changes points, rank and coins in calcRankAndCoin.
    /// </summary>
    public int typeGame;
    public Transform playerTr;
    public Transform bombItem;
    public Transform eatSpawnTransform;
    public Transform eatSpawnParent;
    public Transform explosion;
    public Transform explosionBottle;
    public Transform dieEffect;
    public Transform healEffect;
    public Transform hitEffect;
    /// <summary>
    /// Players still in play, set by majPlayer RPCs; testVictory treats 1 or less as a win and the
    /// defeat path shows this value plus one as the place.
    /// </summary>
    public int nbrPlayer;
    public Text playerLeft;

    /// <summary>
    /// No code in this class assigns it; majPlayer and calcRankAndCoin read it to tell a defeat
    /// from a win.
    /// </summary>
    public bool gameover;
    /// <summary>
    /// Set by majPlayer when the count reaches zero without a concede; testVictory then ends the
    /// match as a win.
    /// </summary>
    public bool draw;

    public bool growUp;

    public Stats stat;
    public Quest quest;
    public PlayerInfo info;
    public int playerRoomInStart;

    /// <summary>
    /// Rewards of the finished match, computed by calcRankAndCoin and read by panelEnd for the gold
    /// label and the bar animation.
    /// </summary>
    public int coinWin;
    public int pointWin;

    /// <summary>
    /// Side length in tiles of the square area that pathfinderinit scans.
    /// </summary>
    public int mapSize;
    /// <summary>
    /// True where no collider overlaps the tile, indexed [x, y] from the lower-left corner of the
    /// scanned area.
    /// </summary>
    private bool[,] tilesmap;
    public Grid grid;
    /// <summary>
    /// Lives and death state per player name, kept in RPC arrival order; row i is shown in UI slot
    /// containInfo(i+1).
    /// </summary>
    List<PlayerInfoMenu> playerInfoMenu;

    public class PlayerInfoMenu
    {
        public int nbrLife;
        public bool dead;
        public string playerName;

        public PlayerInfoMenu(int _nbrLife, bool _dead, string _playerName)
        {
            nbrLife = _nbrLife;
            dead = _dead;
            playerName = _playerName;
        }
    }
    /// <summary>
    /// Either appends a row or updates the first row whose name matches; an update for an unknown
    /// name changes nothing, and a new-player call with a name already present adds a second row.
    /// </summary>
    [PunRPC]
    public void majPlayerInfoMenu(string _playerName, int _nbrLife, bool _dead, bool isNewPlayer)
    {
        if (isNewPlayer)
        {
            playerInfoMenu.Add(new PlayerInfoMenu(_nbrLife, _dead, _playerName));
        }
        else
        {
            for (int i = 0; i < playerInfoMenu.Count; i++)
            {
                if (playerInfoMenu[i].playerName == _playerName)
                {
                    playerInfoMenu[i].nbrLife = _nbrLife;
                    playerInfoMenu[i].dead = _dead;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets nbrPlayer to 0 before anything else runs, so the 3 s delay on testVictory is what stops
    /// the win check from firing at once on that starting count. CancelInvoke in concede and
    /// testVictory stops every schedule started here.
    /// </summary>
    void Awake()
    {
        playerInfoMenu = new List<PlayerInfoMenu>();
        nbrPlayer = 0;
        Application.targetFrameRate = 200;
        info = GameObject.Find("persistantGameObject").GetComponent<PlayerInfo>();
        stat = GameObject.Find("persistantGameObject").GetComponent<Stats>();
        quest = GameObject.Find("persistantGameObject").GetComponent<Quest>();
        GameObject.Find("Canvas").transform.Find("playerLeft").gameObject.SetActive(false);

        // Modes 0 and 2 count a game played, update quest 1 and fill the end panel with the stored
        // rank and point percentage before play begins.
        if (typeGame == 0 || typeGame == 2)
        {
            stat.nbrGamePlay++;
            stat.SetUserStatsData(1);
            quest.questUpdate(1, false, 0);
            fillPanelEnd();
            InvokeRepeating("builtMenuScore", 1f, 1f);
            InvokeRepeating("majScoreMenu", 3f, 0.3f);
            InvokeRepeating("testVictory", 3f, 1f);
        }
        if (typeGame == 1)
        {
            InvokeRepeating("majLeaderBoard", 0f, 0.3f);
        }
        addPerfomance();
        pathfinderinit();

    }

    /// <summary>
    /// Reads name and score from each child of spawnPlayer, sorts them highest first and writes one
    /// line per leaderboard row. When the loop reaches the last row, that row shows the local
    /// player instead: with 5 rows and 8 players, rows 0-3 show the top four and row 4 reads "4. "
    /// plus the local name.
    /// </summary>
    void majLeaderBoard()
    {
        // Nothing is drawn until the local player transform is assigned.
        if (playerTr == null)
        {
            return;
        }
        Transform parent = GameObject.Find("spawnPlayer").transform;
        Leaderboard[] scoreL = new Leaderboard[parent.childCount];
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform t = parent.GetChild(i);
            scoreL[i] = new Leaderboard(t.GetComponent<PlayerAction>().playerName, t.GetComponent<PlayerAction>().score);
        }
        // The negated comparison gives descending score order.
        Array.Sort(scoreL, (Leaderboard x, Leaderboard y) => { return -x.score.CompareTo(y.score); });
        for (int i = 0; i < leaderboard.childCount; i++)
        {
            if (i >= parent.childCount)
            {
                break;
            }
            Transform t = leaderboard.GetChild(i);
            t.GetComponent<Text>().text = i + ". " + scoreL[i].playerName + " - " + scoreL[i].score;
            if (i == leaderboard.childCount - 1)
            {
                t.GetComponent<Text>().text = i + ". " + playerTr.GetComponent<PlayerAction>().playerName + " - " + playerTr.GetComponent<PlayerAction>().score;
            }
        }
    }

    /// <summary>
    /// Tests a 1x1 box at each tile; the origin is moved by half of mapSize so the area is centred
    /// on world zero. For example, mapSize 20 puts tile [0,0] at (-10,-10) and tile [19,19] at
    /// (9,9). The resulting map is handed to Grid for pathfinding.
    /// </summary>
    void pathfinderinit()
    {
        tilesmap = new bool[mapSize, mapSize];
        float delta = mapSize / 2f;
        int nbrFree = 0;
        int nbrBlocked = 0;
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                if (Physics2D.OverlapBox(new Vector2(-delta + i, -delta + j), new Vector2(1, 1), 0) == null)
                {
                    tilesmap[i, j] = true;
                    nbrFree++;
                }
                else
                {
                    tilesmap[i, j] = false;
                    nbrBlocked++;
                }
            }
        }
        // The free and blocked counts only go to the console.
        print(nbrFree);
        print(nbrBlocked);
        grid = new Grid(tilesmap);
    }

    /// <summary>
    /// A rank holds 200 points, so the bar fill is point / 200 and the label shows it as a
    /// percentage: 150 points shows 75% and a fill of 0.75.
    /// </summary>
    void fillPanelEnd()
    {
        GameObject.Find("Canvas").transform.Find("panelend").Find("rank").Find("value").GetComponent<Text>().text = stat.rank + string.Empty;
        GameObject.Find("Canvas").transform.Find("panelend").Find("loadingBack").Find("pointValue").GetComponent<Text>().text = ((int)((stat.point / 200f) * 100)) + "%";
        GameObject.Find("Canvas").transform.Find("panelend").Find("loadingBack").Find("loadingFront").GetComponent<Image>().fillAmount = stat.point / 200f;
    }

    /// <summary>
    /// Ends the match for the local player. It tells all clients the count drops by one and this
    /// row is dead, stops all invokes, applies the concede penalty and shows the end panel. The
    /// place shown is the local count at call time, so 3 left shows 3rd. majPlayerInfo then hides
    /// this player on every client.
    /// </summary>
    public void concede()
    {
        print("i concede");
        cancelMenuExit();
        // A visible end panel means the match already ended, so a later concede (such as from
        // OnApplicationQuit) does nothing.
        if (GameObject.Find("Canvas").transform.Find("panelend").gameObject.activeSelf)
        {
            return;
        }
        photonView.RPC("majPlayer", PhotonTargets.AllViaServer, nbrPlayer - 1, true, false);
        photonView.RPC("majPlayerInfoMenu", PhotonTargets.AllViaServer, playerTr.GetComponent<PlayerAction>().playerName, 0, true, false);
        // Stops the repeating panel and victory updates so testVictory cannot also end this match.
        CancelInvoke();
        calcRankAndCoin(true);
        StartCoroutine(panelEnd());
        SA.Analytics.Google.Manager.Client.SendScreenHit("Concede");
        GameObject.Find("Canvas").transform.Find("panelend").Find("victoryDefeat").GetComponent<Text>().text = "Concede";
        GameObject.Find("Canvas").transform.Find("panelend").Find("victoryDefeat").Find("place").GetComponent<Text>().text = nbrPlayer + placeSuffix(nbrPlayer);
        GameObject.Find("Canvas").transform.Find("panelend").gameObject.SetActive(true);

        GameObject.Find("Canvas").transform.Find("Button Shoot back android").gameObject.SetActive(false);
        GameObject.Find("Canvas").transform.Find("itemNav").gameObject.SetActive(false);
        GameObject.Find("Canvas").transform.Find("itemAndroid").gameObject.SetActive(false);

        playerTr.GetComponent<PlayerAction>().nbrLife = 0;
        playerTr.gameObject.SetActive(false);
        photonView.RPC("majPlayerInfo", PhotonTargets.AllViaServer, playerTr.GetComponent<PlayerAction>().photonView.viewID);

        Cursor.visible = true;
    }
    /// <summary>
    /// Ordinal suffix: 1 gives st, 2 nd, 3 rd and anything else th, so 11 and 21 both give th.
    /// </summary>
    string placeSuffix(int place)
    {
        return place == 1 ? "st" : place == 2 ? "nd" : place == 3 ? "rd" : "th";
    }

    /// <summary>
    /// Runs on every client to zero the lives of the player with the given PhotonView id and hide
    /// its object.
    /// </summary>
    [PunRPC]
    public void majPlayerInfo(int viewId)
    {
        PhotonView photonView = PhotonView.Find(viewId);
        photonView.GetComponent<PlayerAction>().nbrLife = 0;
        photonView.gameObject.SetActive(false);
    }
    /// <summary>
    /// Adds play time, waits one second, then steps p by one point every 0.05 s toward pointWin and
    /// draws stat.pointSave + p on the bar. It relies on calcRankAndCoin having set pointSave and
    /// rankSave first. Example: pointSave 195, pointWin 20, rank 3. At p=5 the value reaches 200,
    /// p2 becomes 15 and the bar restarts at 15 - 15 = 0, reaching 15 at p=20.
    /// </summary>
    IEnumerator panelEnd()
    {
        GameObject.Find("Canvas").transform.Find("scoreInfoLife").gameObject.SetActive(false);
        stat.nbrTimeInGame += (int)Time.timeSinceLevelLoad;
        stat.SetUserStatsData(1);
        yield return new WaitForSeconds(1f);
        GameObject.Find("Canvas").transform.Find("panelend").Find("gold").Find("value").GetComponent<Text>().text = "+" + coinWin;
        Image im = GameObject.Find("Canvas").transform.Find("panelend").Find("loadingBack").Find("loadingFront").GetComponent<Image>();
        Text loadText = GameObject.Find("Canvas").transform.Find("panelend").Find("loadingBack").Find("pointValue").GetComponent<Text>();
        Text rankText = GameObject.Find("Canvas").transform.Find("panelend").Find("rank").Find("value").GetComponent<Text>();

        float p = 0;
        bool depassement = false;
        float p2 = 0;
        // Ends only when p equals pointWin exactly; whole-number pointWin values are reached by
        // steps of ±1, and a pointWin of 0 skips the animation.
        while (p != pointWin)
        {

            yield return new WaitForSeconds(0.05f);
            p += pointWin >= 0 ? 1 : -1;
            float nbrPoint = stat.pointSave + p;
            // Dropping to 0 with a lower rank available wraps the bar down from 200. Example:
            // pointSave 5, pointWin -10. At p=-5, p2 = -5; at p=-10 the value is 200 + (-5 - 0) =
            // 195, matching calcRankAndCoin.
            if (nbrPoint <= 0 && stat.rankSave > 1)
            {
                if (!depassement)
                {
                    depassement = true;
                    p2 = (pointWin - p);
                }
                nbrPoint = 200f + (p2 - (pointWin - p));
                rankText.text = string.Empty + stat.rank;
            }
            else if (nbrPoint >= 200 && stat.rankSave < 5)
            {
                if (!depassement)
                {
                    depassement = true;
                    p2 = (pointWin - p);
                }
                nbrPoint = p2 - (pointWin - p);
                rankText.text = string.Empty + stat.rank;
            }
            // The top and bottom ranks clamp the bar to 200 and 0.
            if (stat.rank == 5 && nbrPoint > 200)
                nbrPoint = 200;
            if (stat.rank == 1 && nbrPoint < 0)
                nbrPoint = 0;

            if (nbrPoint == 0)
            {
                im.fillAmount = 0;
            }
            else
            {
                im.fillAmount = nbrPoint / 200f;
            }
            loadText.text = (int)((nbrPoint / 200) * 100) + "%";
        }
    }

    /// <summary>
    /// Quitting during a mode 0 or 2 match counts as a concede, with its penalty and RPCs.
    /// </summary>
    void OnApplicationQuit()
    {
        if (typeGame == 0 || typeGame == 2)
        {
            concede();
        }
        SA.Analytics.Google.Manager.Client.SendScreenHit("Exit");
    }
    /// <summary>
    /// Marks the player as in a game for mode 0 and saves info; calcRankAndCoin clears this flag
    /// when the match ends.
    /// </summary>
    void Start()
    {
        playerRoomInStart = PhotonNetwork.room.maxPlayers;
        SA.Analytics.Google.Manager.Client.SendScreenHit("Player in game");

        if (typeGame == 0)
        {
            info.playerInGame = true;
        }
        info.SetUserInfoData(false);
    }

    /// <summary>
    /// Waits three times the fade duration returned by Fading, then leaves the room and loads the
    /// menu scene.
    /// </summary>
    IEnumerator changeLevel()
    {
        float fadeTime = GameObject.Find("Main Camera").GetComponent<Fading>().BeginFade(1);
        yield return new WaitForSeconds(fadeTime * 3);
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LoadLevel("menu");
    }

    /// <summary>
    /// Turns on slot containInfo(i+1) for each list row and writes its name; slots are matched to
    /// rows only by this order.
    /// </summary>
    void builtMenuScore()
    {
        Transform parent = GameObject.Find("Canvas").transform.Find("scoreInfoLife");
        for (int i = 0; i < playerInfoMenu.Count; i++)
        {
            PlayerInfoMenu p = playerInfoMenu[i];
            parent.transform.Find("containInfo" + (i + 1)).gameObject.SetActive(true);
            parent.transform.Find("containInfo" + (i + 1)).transform.Find("playerName").GetComponent<Text>().text = p.playerName;
        }
    }

    /// <summary>
    /// Only mode 0 changes rewards. A concede gives -10 points and no coin. A defeat with gameover
    /// set pays by the remaining count: 4 gives 10 coins and -10, 3 gives 15/-5, 2 gives 20/+5, 1
    /// gives 25/+10. Any other call, such as from testVictory, pays 50/+20.
    /// </summary>
    void calcRankAndCoin(bool concede = false)
    {
        if (typeGame != 0)
        {
            return;
        }
        if (concede == true)
        {
            pointWin = -10;
            coinWin = 0;
        }
        else if (this.gameover && nbrPlayer == 4)
        {
            coinWin = 10;
            pointWin = -10;
        }
        else if (this.gameover && nbrPlayer == 3)
        {
            coinWin = 15;
            pointWin = -5;
        }
        else if (this.gameover && nbrPlayer == 2)
        {
            coinWin = 20;
            pointWin = 5;
        }
        else if (this.gameover && nbrPlayer == 1)
        {
            coinWin = 25;
            pointWin = 10;
        }
        else
        {
            coinWin = 50;
            pointWin = 20;
        }
        // Saves the old rank and points first, because panelEnd animates from them.
        stat.rankSave = this.stat.rank;
        stat.pointSave = this.stat.point;
        stat.point += pointWin;
        // Coins are added to the persistent coinWin total and also passed to getUpdateUserGold.
        GameObject.Find("persistantGameObject").GetComponent<PlayerInfo>().coinWin += coinWin;
        GameObject.Find("persistantGameObject").GetComponent<PlayerInfo>().getUpdateUserGold(coinWin);

        info.playerInGame = false;
        info.SetUserInfoData(false);

        // At most one rank change per match: rank 2 with 190 points and +20 becomes rank 3 with
        // 10. Rank stays within 1-5 and points are clamped only at the two end ranks.
        if (stat.point >= 200 && stat.rank < 5)
        {
            stat.point = stat.point - 200;
            stat.rank += 1;
        }
        else if (stat.point <= 0 && stat.rank > 1)
        {
            stat.point = 200 + stat.point;
            stat.rank -= 1;
        }

        if (stat.rank == 5 && stat.point > 200)
            stat.point = 200;
        if (stat.rank == 1 && stat.point < 0)
            stat.point = 0;
    }

    /// <summary>
    /// Compares row i with the name shown in panel child i. On a match, life icon n is on when
    /// nbrLife is at least n, so 2 lives over 3 icons lights the first two. A dead row hides the
    /// lives and shows the death image.
    /// </summary>
    public void majScoreMenu()
    {
        Transform parent = GameObject.Find("Canvas").transform.Find("scoreInfoLife");
        for (int i = 0; i < playerInfoMenu.Count; i++)
        {
            PlayerInfoMenu p = playerInfoMenu[i];
            for (int j = 0; j < parent.childCount; j++)
            {
                Transform t = parent.GetChild(i);
                if (t.transform.Find("playerName").GetComponent<Text>().text == p.playerName)
                {
                    int n = 1;
                    foreach (Transform l in t.transform.Find("life"))
                    {
                        if (p.nbrLife >= n)
                        {
                            l.gameObject.SetActive(true);
                        }
                        else
                        {
                            l.gameObject.SetActive(false);
                        }
                        n++;
                    }
                    if (p.dead == true)
                    {
                        t.transform.Find("imageDeath").gameObject.SetActive(true);
                        t.transform.Find("life").gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the part of the Photon name before the first '-' as the display name, so "abc-12"
    /// becomes "abc". It blanks the lives in any of the five slots showing that name and marks the
    /// row dead only on this client, with no RPC.
    /// </summary>
    public void removePlayerScoreDisconnect(string playerNameRemove)
    {
        Transform parent = GameObject.Find("Canvas").transform.Find("scoreInfoLife");
        for (int i = 0; i < 5; i++)
        {
            Transform t = parent.transform.Find("containInfo" + (i + 1)).transform;
            string[] nam = playerNameRemove.Split('-');
            if (t.transform.Find("playerName").GetComponent<Text>().text == nam[0])
            {
                foreach (Transform l in t.transform.Find("life"))
                {
                    l.gameObject.SetActive(false);
                }
                t.transform.Find("imageDeath").gameObject.SetActive(true);
                majPlayerInfoMenu(nam[0], 0, true, false);
            }
        }
    }

    /// <summary>
    /// Adds a PerformanceObject to each object tagged wall.
    /// </summary>
    void addPerfomance()
    {
        GameObject[] goPerfomance = GameObject.FindGameObjectsWithTag("wall");
        foreach (GameObject go in goPerfomance)
        {
            go.AddComponent(typeof(PerformanceObject));
        }
    }

    /// <summary>
    /// Declares a win when one or fewer players are counted, one or fewer objects remain under
    /// spawnPlayer, or a draw was flagged, unless gameover is already set. It forces the place to
    /// 1st, stops all invokes, counts the win and turns off input on the first remaining player
    /// object.
    /// </summary>
    void testVictory()
    {
        Transform parent = GameObject.Find("spawnPlayer").transform;
        if ((nbrPlayer <= 1 || parent.childCount <= 1 || draw == true) && !this.gameover)
        {
            nbrPlayer = 1;
            GameObject.Find("Canvas").transform.Find("panelend").Find("victoryDefeat").Find("place").GetComponent<Text>().text = nbrPlayer + "st !";
            CancelInvoke();
            stat.nbrGameWin++;
            calcRankAndCoin();
            StartCoroutine(panelEnd());
            SA.Analytics.Google.Manager.Client.SendScreenHit("Victory");
            GameObject.Find("Canvas").transform.Find("panelend").gameObject.SetActive(true);

            GameObject.Find("Canvas").transform.Find("Button Shoot back android").gameObject.SetActive(false);
            GameObject.Find("Canvas").transform.Find("itemNav").gameObject.SetActive(false);
            GameObject.Find("Canvas").transform.Find("itemAndroid").gameObject.SetActive(false);

            if (GameObject.Find("spawnPlayer").transform.childCount > 0)
                GameObject.Find("spawnPlayer").transform.GetChild(0).GetComponent<MovePlayer>().haveInput = false;
            Cursor.visible = true;
        }
    }

    /// <summary>
    /// Sets or increments the remaining count, and a count of zero without a concede flags a draw.
    /// If this client is gameover and the end panel is not showing, it shows a defeat with place
    /// count + 1 (2 left shows 3rd). Otherwise modes 0 and 2 only refresh the life panel.
    /// </summary>
    [PunRPC]
    public void majPlayer(int nbr, bool concede, bool increment = false)
    {
        if (increment)
        {
            nbrPlayer++;
        }
        else
        {
            nbrPlayer = nbr;
        }

        if (nbrPlayer == 0 && concede == false)
        {
            draw = true;
        }
        if (this.gameover && concede == false && !GameObject.Find("Canvas").transform.Find("panelend").gameObject.activeSelf)
        {
            print("GAMEOVERHERE");
            GameObject.Find("Canvas").transform.Find("panelend").gameObject.SetActive(true);
            GameObject.Find("Canvas").transform.Find("panelend").Find("victoryDefeat").GetComponent<Text>().text = "Defeat...";
            GameObject.Find("Canvas").transform.Find("panelend").Find("victoryDefeat").Find("place").GetComponent<Text>().text = (nbrPlayer + 1) + placeSuffix(nbrPlayer + 1);
            calcRankAndCoin();
            StartCoroutine(panelEnd());
        }
        else if (typeGame == 0 || typeGame == 2)
        {
            builtMenuScore();
            majScoreMenu();
        }
    }

    /*checkRaycast*/
    public bool isInCollider(Vector2 position)
    {
        Ray ray = new Ray(position, Vector3.forward);
        if (Physics2D.GetRayIntersection(ray, Mathf.Infinity).collider != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs WaitBeforeActive as a coroutine on this component.
    /// </summary>
    public void startMyCoroutineHere(float waitTime, Transform t)
    {
        StartCoroutine(WaitBeforeActive(waitTime, t));
    }

    /// <summary>
    /// After the delay, sends rpcChangeActive(true) to all clients through the Eat component on t.
    /// </summary>
    public IEnumerator WaitBeforeActive(float waitTime, Transform t)
    {
        yield return new WaitForSeconds(waitTime);
        t.GetComponent<Eat>().photonView.RPC("rpcChangeActive", PhotonTargets.All, true);
    }

    /// <summary>
    /// Handles item slot n (1-based) for the player: type 1 heals, type 2 starts the flamethrower
    /// with a 7 s cooldown, type 4 drops a bomb. A type 2 press while the flamethrower is active
    /// does nothing. In every other case the slot's listeners are removed first, so one press uses
    /// up the button.
    /// </summary>
    public void buttonItem(int type, int n, Transform player)
    {
        if (type == 2 && player.GetComponent<PlayerAction>().haveLanceflamme)
        {
            return;
        }
        Transform current = GameObject.Find("itemAndroid").transform.Find("item" + n).transform.Find("Button");
        current.GetComponent<Button>().onClick.RemoveAllListeners();
        if (type == 1)
        {
            current.GetComponent<Image>().enabled = false;
            player.GetComponent<PlayerAction>().heal(false, n);
        }
        else if (type == 2) /*lance flamme*/
        {
            stat.nbrFlamethrowerUse++;
            /*lance flamme*/
            float time = 7;
            StartCoroutine(cooldownBoutton(time, n, current, player));
            player.GetComponent<PlayerAction>().activeLanceFlamme(false);
        }
        else if (type == 4) /*bombe*/
        {
            quest.questUpdate(7, false, 0);
            stat.nbrBombUse++;
            current.GetComponent<Image>().enabled = false;
            player.GetComponent<PlayerAction>().item[n - 1] = 0;
            // The bomb lands 1.3 to 1.8 units opposite the movement direction and is created
            // through Photon so every client spawns it.
            Vector3 pos = player.position - (player.GetComponent<MovePlayer>().dir.normalized * UnityEngine.Random.Range(1.3f, 1.8f));
            PhotonNetwork.Instantiate(bombItem.name, pos, bombItem.rotation, 0);
        }
    }

    /// <summary>
    /// Every 0.05 s sets the fill to the fraction of time left: c = 7 with 3.5 s left gives 0.5,
    /// and the first tick shows 0 because timeLeft starts at 0. The loop stops early once the
    /// player is destroyed. Afterwards it turns off the flamethrower if the player still exists,
    /// and hides the button.
    /// </summary>
    IEnumerator cooldownBoutton(float c, int n, Transform g, Transform p)
    {
        Image im = g.GetComponent<Image>();
        float t = 0;
        float timeLeft = 0;
        float endTime = c + Time.time;
        while (t < endTime && p != null)
        {
            yield return new WaitForSeconds(0.05f);
            im.fillAmount = (timeLeft / c);
            t = Time.time;
            timeLeft = endTime - t;
        }

        if (p != null)
        {
            p.GetComponent<PlayerAction>().desactiveLanceFlamme(false, n);
        }
        g.GetComponent<Image>().enabled = false;
    }

    /// <summary>
    /// Fades out, leaves the room and loads the menu through changeLevel.
    /// </summary>
    public void exitGame(bool concede = false)
    {
        StartCoroutine("changeLevel");
    }

    /// <summary>
    /// Photon callback after leaving the room; it runs the same fade and menu load.
    /// </summary>
    public override void OnLeftRoom()
    {
        StartCoroutine("changeLevel");
    }

    /// <summary>
    /// In modes 0 and 2, a disconnected player's slot is marked dead.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (typeGame == 0 || typeGame == 2)
        {
            removePlayerScoreDisconnect(player.name);
        }
    }

    /// <summary>
    /// Escape leaves at once in mode 1 and opens the exit menu in other modes.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (typeGame == 1)
            {
                exitGame(true);
            }
            else
            {
                menuExit.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// concede also calls this, so the exit menu closes before the end panel appears.
    /// </summary>
    public void cancelMenuExit()
    {
        menuExit.gameObject.SetActive(false);
    }
}
