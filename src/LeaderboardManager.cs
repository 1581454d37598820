/*
 * Once a second during play, copies every player's name and score into a reused list, sorts it by
 * score, stores the local player's 1-based rank and writes the top five rows into a UI text. Start
 * must run before MyUpdate, since it builds the list and the string builder.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

public class PlayerInfo: System.IComparable<PlayerInfo>{

    public string username;
    public int score;
    public bool isPlayer;

    public PlayerInfo(){

    }

    public PlayerInfo(string username, int score, bool isPlayer){
        this.username = username;
        this.score = score;
        this.isPlayer = isPlayer;
    }

    /// <summary>
    /// The arguments are swapped so List.Sort puts higher scores first: comparing 5 with 9 gives a
    /// positive result, so 9 sorts ahead.
    /// </summary>
    public int CompareTo(PlayerInfo other){
        return other.score.CompareTo(this.score);
    }

}

public class LeaderboardManager : MonoBehaviour
{
    public Text leaderList;

    List<PlayerInfo> playerList;
    StringBuilder sb;
    public int playerRank;

    private float updateTime = 1f;

    // Use this for initialization
    void Start()
    {

        playerList = new List<PlayerInfo>();

        // One entry per enemy plus the local player; the refresh loop indexes this list by
        // allPlayers position, so allPlayers must hold no more entries than this.
        for (int i = 0; i < GameManager.enemyCount + 1; i++)
            playerList.Add(new PlayerInfo());

        sb = new StringBuilder();

        // Starts the rank at last place until the first refresh finds the player's place.
        playerRank = GameManager.enemyCount + 1;
    }

    public void MyUpdate()
    {
        if (GameManager.instance.gameState != GameState.InGame)
            return;

        updateTime -= Time.deltaTime;

        if(updateTime <= 0)
        {
            updateTime = 1f;

            List<Player> players = GameManager.instance.allPlayers;

            sb.Remove(0, sb.Length);

            // Entries past players.Count are not overwritten and keep their earlier contents.
            for(int i = 0; i < players.Count; i++)
            {
                playerList[i].username = players[i].name;
                playerList[i].score = players[i].score;

                if (players[i].IsPlayer())
                {
                    playerList[i].isPlayer = true;
                }
                else
                {
                    playerList[i].isPlayer = false;
                }
            }

            playerList.Sort();
            // FindIndex gives -1 when no entry is the player, which makes the rank 0.
            playerRank = playerList.FindIndex(p => p.isPlayer) + 1;

            // Shows exactly five rows, so at least five entries must exist.
            for(int i = 0; i < 5; i++)
            {
                if (playerList[i].isPlayer)
                {
                    // The player's own row wraps the name in a rich-text color tag and leaves out
                    // the score.
                    sb.AppendLine("<color=#DE4D4EFF>"+ playerList[i].username + "</color>");
                }
                else
                {
                    sb.AppendLine(playerList[i].username + " " + playerList[i].score);
                }
            }
            // Trim drops the newline that AppendLine leaves after the last row.
            leaderList.text = sb.ToString().Trim();
        }
    }
}
