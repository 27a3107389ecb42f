/*
 * Runs one game session: it holds the score flags and UI panels, stops the player on a miss or
 * wrong color, and shows the game-over screen. A miss or a wrong color leads to GameOver through
 * the waitEnd coroutine. GameOver saves a new best score, reports achievements, the leaderboard
 * score and an analytics event, then stops the player. After a one-second delay, showGameOver
 * fills in the score texts. StartGame, RestartGame and EndGame reset the player's counters and set
 * the menu and game-over flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.Analytics;



public class GameController : MonoBehaviour
{

    /// <summary>
    /// Set only by the sign-in callback in Start, so it stays false until that callback runs.
    /// </summary>
    public bool GooglePlaySign;
    public bool GameOverB;
    public bool MainMenu;

    public float playerSpeed = 25.0f;

    public GameObject GameOverScreen;
    public GameObject IngameUI;

    public Text FinalScore;
    public Text PlayerBestScore;
    public int BestScore;

    public GameObject ErrorPanel;
    public Text errorText;



    GameObject player;




    void Start ()
    {
        PlayGamesPlatform.Activate();
        // PlayerPrefs.GetInt returns 0 when the key is absent, so on a first run the best score is
        // 0.
        BestScore = PlayerPrefs.GetInt("Player Score");
        PlayerPrefs.Save();

        // The game starts out flagged as over; StartGame or RestartGame clears the flag.
        GameOverB = true;

        player = GameObject.Find("Player");
        // GameOver sets the player's speed to 0 and RestartGame restores it from this field.
        player.GetComponent<PlayerController>().PlayerSpeed = playerSpeed;


        Social.localUser.Authenticate((bool success) => {
            if (success == true) {
                GooglePlaySign = true;
            }
            if (success == false) {
                GooglePlaySign = false;
            }
        });
    }




    void Update ()
    {
        
    }





    public void openStore()
    {
        Application.OpenURL("market://details?id=com.example.game");
    }





    public void openFacebook()
    {
        Application.OpenURL("https://m.facebook.com/examplegamepage");
    }




    public void openHighscores()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID");
    }




    public void GameOver()
    {

        // Reads the saved value again so the comparison below uses the stored best score.
        BestScore = PlayerPrefs.GetInt("Player Score");

        int coinsColl = player.GetComponent<PlayerController> ().CoinsCollected;



        // A tie is not a new best. Achievements are reported only on a new best, and the checks
        // add up: if the best was 40 and 60 coins are collected, 60 is saved and the 10 and 50
        // achievements are reported.
        if (coinsColl > BestScore) {
            BestScore = coinsColl;

            PlayerPrefs.SetInt("Player Score", BestScore);
            PlayerPrefs.Save();



            if (coinsColl >= 10) {
                Social.ReportProgress("ACHIEVEMENT_10_ID", 100.0, (bool success) => {
                });
            }

            if (coinsColl >= 50) {
                Social.ReportProgress("ACHIEVEMENT_50_ID", 100.0, (bool success) => {
                });
            }

            if (coinsColl >= 100) {
                Social.ReportProgress("ACHIEVEMENT_100_ID", 100.0, (bool success) => {
                });
            }

            if (coinsColl >= 500) {
                Social.ReportProgress("ACHIEVEMENT_500_ID", 100.0, (bool success) => {
                });
            }

            if (coinsColl >= 1000) {
                Social.ReportProgress("ACHIEVEMENT_1000_ID", 100.0, (bool success) => {
                });
            }

        }



        // Every final score goes to the leaderboard, not only a new best.
        Social.ReportScore(coinsColl, "LEADERBOARD_ID", (bool success) => {
        });



        var parameters = new Dictionary<string,object>();
        parameters.Add("Score", coinsColl);
        Analytics.CustomEvent("gameOver", parameters);



        player.GetComponent<PlayerController> ().PlayerSpeed = 0;

        // The player stops at once, but the game-over screen waits one second.
        StartCoroutine (showGameOver (1.0f));

    }





    IEnumerator showGameOver(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameOverB = true;
        GameOverScreen.SetActive(true);
        IngameUI.SetActive(false);

        FinalScore.text = "" + player.GetComponent<PlayerController>().CoinsCollected;
        PlayerBestScore.text = "" + BestScore;

        // Puts the error panel back into its idle animation when the score screen appears.
        ErrorPanel.GetComponent<Animator>().Play("ErrorIdle");
    }





    /// <summary>
    /// Even with a wait of 0, GameOver runs only when the coroutine resumes, not inside the calling
    /// method.
    /// </summary>
    IEnumerator waitEnd(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GameOver ();
    }




    public void MissedPiece()
    {
        errorText.text = "MISSED ONE!";
        ErrorPanel.GetComponent<Animator>().Play("ErrorAppear");
        StartCoroutine (waitEnd (0.0f));
        MainMenu = true;
    }




    public void WrongPiece()
    {
        errorText.text = "WRONG COLOR!";
        ErrorPanel.GetComponent<Animator>().Play("ErrorAppear");
        StartCoroutine (waitEnd (0.0f));
        MainMenu = true;
    }





    /// <summary>
    /// Restores the speed and resets the coins, but leaves Distance as it is.
    /// </summary>
    public void RestartGame()
    {
        MainMenu = false;
        GameOverB = false;
        player.GetComponent<PlayerController>().PlayerSpeed = playerSpeed;
        player.GetComponent<PlayerController>().CoinsCollected = 0;
        GameOverScreen.SetActive(false);
        IngameUI.SetActive(true);
    }




    /// <summary>
    /// Resets the coins and Distance but leaves the player's speed unchanged.
    /// </summary>
    public void StartGame()
    {
        MainMenu = false;
        GameOverB = false;
        player.GetComponent<PlayerController>().CoinsCollected = 0;
        player.GetComponent<PlayerController>().Distance = 0.0f;
    }




    /// <summary>
    /// Goes back to the menu without changing GameOverB.
    /// </summary>
    public void EndGame()
    {
        MainMenu = true;
        player.GetComponent<PlayerController>().CoinsCollected = 0;
        player.GetComponent<PlayerController>().Distance = 0.0f;
    }

}
