/*
 * Loads team statistics for a list of matches one at a time and raises Completed once with the
 * pairs gathered. Start resets the results and requests the first match. Each answer arrives in
 * SetStats, which either stores the pair and requests the next match or ends the run. current is
 * the index being loaded and total the last index, so the run ends after total plus one successful
 * loads, or at the first match without statistics.
 */
using System.Collections.Generic;
using SybeDex.BL;
using SybeDex.DAL;
using SybeDex.DAL.Data;
using System;

namespace SybeDex
{
    public class ScoreBuilder
    {
        public class CompletedEventArgs : EventArgs
        {
            public CompletedEventArgs(bool success, string message)
            {
                Success = success;
                Message = message;
            }

            public bool Success { get; set; }

            public string Message { get; set; }

            public List<ScoreItem> Items { get; set; }
        }

        private int total;
        private int current;
        private readonly List<Match> matches;
        private CompletedEventArgs completedArgs;
        private List<ScoreItem> items;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check; the sender
        /// passed is always null.
        /// </summary>
        public event EventHandler Completed = delegate { };

        public ScoreBuilder(List<Match> matches)
        {
            this.matches = matches;
        }


        public void Start()
        {
            completedArgs = new CompletedEventArgs(false, string.Empty);
            items = new List<ScoreItem>();

            if (this.matches != null && this.matches.Count > 0)
            {
                // total is the last index, not the count: three matches give total 2, and the run
                // stops when current reaches it.
                this.total = this.matches.Count - 1;
                this.current = 0;
                LoadNextStats();
            }
            else
            {
                // An empty or null list still raises Completed, with Success false, the message no
                // data and an empty Items list.
                completedArgs.Message = "no data";
                completedArgs.Success = false;
                completedArgs.Items = new List<ScoreItem>();

                Completed(null, completedArgs);
            }
        }

        public void LoadNextStats()
        {
            Match match = this.matches[current];
            if (match != null)
            {
                LoadStats(match);
            }
        }


        private void LoadStats(Match match)
        {
            var result = AppData.GetTeamStatistics(match);
            if (result != null){
                result.OnSuccess((statsData) =>{
                    if (statsData != null)
                    {
                        // A home ranking of 0 is treated the same as missing statistics and ends
                        // the run.
                        if (statsData.ThuisTeam.Ranking != 0)
                        {
                            SetStats(match, statsData);
                        }
                        else
                        {
                            SetStats(match, null);
                        }
                    }
                    else
                    {
                        SetStats(match, null);
                    }
                });

                result.OnError((a) =>{
                    SetStats(match, null);
                });

            }
            else
            {
                SetStats(match, null);
            }
        }
        public void SetStats(Match match = null, MatchStatistics stats = null)
        {
            // If either argument is null, the run ends at once: Completed fires with Success true
            // and the items gathered so far. With three matches, if the second has no statistics,
            // Items holds only the first.
            if (!Object.Equals(match, null) && !Object.Equals(stats, null))
            {
                items.Add(new ScoreItem()
                {
                    Match = match,
                    MatchStats = stats
                });

                if (current == total)
                {
                    completedArgs.Message = "done";
                    completedArgs.Success = true;
                    completedArgs.Items = items;

                    Completed(null, completedArgs);
                }else{
                    // Each request is issued from the previous answer, so loads never overlap.
                    current++;
                    LoadNextStats();
                }
            }
            else
            {
                completedArgs.Message = "done";
                completedArgs.Success = true;
                completedArgs.Items = items;

                Completed(null, completedArgs);
            }
        }
    }

    public class MatchItem
    {
        public MatchItem()
        {
        }

        public MatchBase MatchBase { get; set; }

        public MatchStatistics.TeamStatistic Stats { get; set; }
    }

    public class ScoreItem
    {
        public ScoreItem()
        {
        }

        public Match Match { get; set; }

        public MatchStatistics MatchStats { get; set; }
    }
}
