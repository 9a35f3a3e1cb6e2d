/*
 * Pages through the Playtomic highscores leaderboard, newest first, 350 scores per page. It counts
 * the scores and those carrying a Facebook id until it reaches one older than the chosen start day
 * or an empty page. The read-only properties expose progress for display while the coroutine runs,
 * and ScoreListing holds only the latest page's lines. A failed page request is retried with the
 * same page number.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ScoreMigration : MonoBehaviour
{
    private bool _playtomicInitialized = false;
    public bool PlaytomicInitialized { get { return _playtomicInitialized; } }

    private string scoreListing = string.Empty;
    public string ScoreListing { get { return scoreListing; } }

    private bool grabbingScores = false;
    public bool IsGrabbingScores { get { return grabbingScores; } }

    private DateTime startDay;
    public string StartDay { get { return startDay.ToString(); } }

    private int currentPage = -1;
    public int CurrentPage { get { return currentPage; } }

    private DateTime grabbingDate;
    public string GrabbingDate { get { return grabbingDate.ToString("d"); } }

    private int scoresGrabbed = 0;
    public int ScoresGrabbed { get { return scoresGrabbed; } }

    private int facebookScoresGrabbed = 0;
    public int FacebookScoresGrabbed { get { return facebookScoresGrabbed; } }

    private DateTime startPullTime;
    private DateTime lastPullTime;
    /// <summary>
    /// Scores per minute between the start and the last page pulled; for example, 700 scores over 2
    /// minutes gives 350.
    /// </summary>
    public float ScoresPerMinute { get { return (float)scoresGrabbed / (float)lastPullTime.Subtract(startPullTime).TotalMinutes; } }

    public void InitPlaytomic()
    {
        if (!_playtomicInitialized)
        {
            _playtomicInitialized = true;
            Playtomic.Initialize(0, "PLAYTOMIC_PUBLIC_KEY", "PLAYTOMIC_PRIVATE_KEY");
        }
    }

    public void StopMigration()
    {
        // Stopping by name works because MigrateScoresAfter started the coroutine by the same
        // string.
        StopCoroutine("MigrateScoresCoroutine");
        grabbingScores = false;
    }

    public void MigrateScoresAfter(int month, int day, int year)
    {
        // The arguments come in month, day, year order, but DateTime takes year, month, day.
        startDay = new DateTime(year, month, day);
        StartCoroutine("MigrateScoresCoroutine");
    }

    IEnumerator MigrateScoresCoroutine()
    {
        grabbingScores = true;
        scoresGrabbed = 0;
        facebookScoresGrabbed = 0;
        currentPage = 1;
        bool completedGrab = false;
        startPullTime = DateTime.Now;

        while (!completedGrab)
        {
            yield return StartCoroutine(Playtomic.Leaderboards.List("highscores", true, "newest", currentPage, 350));
            scoreListing = string.Empty;
            Playtomic_Response response = Playtomic.Leaderboards.GetResponse("List");
            if (response.Success)
            {
                // A page past the oldest score comes back empty, which ends the grab too.
                if (response.Scores.Count == 0) completedGrab = true;

                for (int i = 0; i < response.Scores.Count; i++)
                {
                    // With newest ordering requested, the first score dated before startDay means
                    // the rest are older too, so the grab stops there.
                    if (response.Scores[i].SDate.CompareTo(startDay) < 0)
                    {
                        completedGrab = true;
                        break;
                    }

                    grabbingDate = response.Scores[i].SDate;

                    ++scoresGrabbed;
                    if (!string.IsNullOrEmpty(response.Scores[i].FBUserId)) ++facebookScoresGrabbed;

                    // Each line is the index within the page, an FB: id when present, then the
                    // name and points, comma-separated.
                    scoreListing +=
                        i.ToString() +
                        (!string.IsNullOrEmpty(response.Scores[i].FBUserId) ? " FB:" + response.Scores[i].FBUserId : string.Empty) +
                        "," + response.Scores[i].Name + "," + response.Scores[i].Points + "\n";
                }

                ++currentPage;
            }
            else
            {
                // The page number is not advanced, so the loop requests the same page again on the
                // next pass.
                scoreListing = "Error occurred, retrying...";
            }

            lastPullTime = DateTime.Now;
        }

        grabbingScores = false;
    }
}
