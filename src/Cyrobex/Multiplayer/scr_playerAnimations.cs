/*
 * Sends one reaction out to the audience. The player list is filled from the scene in Start and
 * kept current through AddPlayer and RemovePlayer. Each reaction (look-at, applause, sad,
 * anticipation, ready-to-guess, idle) has three overloads: every valid player, only the listed
 * indexes, or every valid player but one. Each per-player action first passes IsValidPlayer, and a
 * positive delay staggers the avatar calls instead of firing them together. Start must run before
 * the other methods, since the list is created there.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Cyrobex.Multiplayer
{
    public class scr_playerAnimations : MonoBehaviour
    {
        /// <summary>
        /// Kept in scene-discovery order plus later additions, not sorted by index, so the stagger
        /// order of the all-player overloads follows this list order.
        /// </summary>
        private List<scr_audiencePlayer> allPlayers;

        /// <summary>
        /// Filled from the PlayerIndex enum in Start; the reaction methods read player.index
        /// instead.
        /// </summary>
        private int[] playerIndexes;

        // Use this for initialization
        void Start()
        {
            //Get all the values of the PlayerIndex enum
            playerIndexes = (int[])System.Enum.GetValues(typeof(PlayerIndex));

            //Get all the players in the scene
            scr_audiencePlayer[] audience = FindObjectsOfType<scr_audiencePlayer>();

            //Create the list of players that can be animated
            allPlayers = new List<scr_audiencePlayer>();

            // Players found here are kept whether or not they have joined; joining is checked on
            // each call by IsValidPlayer.
            allPlayers.AddRange(audience);

        }

        public void AddPlayer(scr_audiencePlayer player)
        {
            // Contains stops double entries, which would make that player react twice in the
            // all-player and exclude overloads.
            if (!allPlayers.Contains(player))
            {
                allPlayers.Add(player);
            }
        }

        public void RemovePlayer(scr_audiencePlayer player)
        {
            // List.Remove drops only the first matching entry and does nothing if the player is
            // absent.
            allPlayers.Remove(player);
        }


        /// <summary>
        /// Every valid player gets the same target, with no delay option.
        /// </summary>
        public void SetLookAtTarget(Transform target)
        {
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                allPlayers[i].SetLookAtTarget(target);
            }

        }



        /// <summary>
        /// Each listed number is matched against player.index, not list position. A single int
        /// argument such as SetLookAtTarget(t, 2) binds to the exclude overload below under C#
        /// overload rules, so aiming at exactly one player needs an explicit array like new[] { 2
        /// }.
        /// </summary>
        public void SetLookAtTarget(Transform target, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                // The nested search costs players.Length times allPlayers.Count checks per call.
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }

                    if (players[i] == allPlayers[j].index)
                    {
                        allPlayers[j].SetLookAtTarget(target);
                        // Stops at the first valid match, so a second list entry with the same
                        // index is left alone, while a repeated index in players acts again.
                        break;
                    }
                }
            }
        }

        public void SetLookAtTarget(Transform target, int excludePlayer)
        {
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                // Every valid player whose index differs gets the target, including all of them
                // when no player has that index.
                if (allPlayers[i].index != excludePlayer)
                {
                    allPlayers[i].SetLookAtTarget(target);
                }
            }
        }




        /// <summary>
        /// A positive delay spaces valid players by delay seconds in list order: with delay 0.2 and
        /// three valid players the calls land at 0, 0.2 and 0.4 s. Zero or a negative delay calls
        /// each one immediately.
        /// </summary>
        public void SetApplause(float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (delay <= 0.0f)
                {
                    allPlayers[i].avatar.Clap();
                }
                else
                {
                    // Invoke finds the method by its string name, so this name must keep matching
                    // the avatar method called directly above, or only the delayed path breaks.
                    allPlayers[i].avatar.Invoke("Clap", count * delay);
                    count++;
                }
            }
        }

        /// <summary>
        /// Here the wait is i * delay, the position in players, not a count of matches: with
        /// players {2, 5, 3} and delay 0.5, player 3 waits 1.0 s even when 5 matched no valid
        /// player. A call with only a delay binds to the overload above, since it needs no params
        /// expansion.
        /// </summary>
        public void SetApplause(float delay = 0.0f, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }

                    if (players[i] == allPlayers[j].index)
                    {
                        if (delay <= 0.0f)
                        {
                            allPlayers[j].avatar.Clap();
                        }
                        else
                        {
                            allPlayers[j].avatar.Invoke("Clap", i * delay);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// An int first argument picks this overload: SetApplause(2) excludes player 2 with no
        /// delay rather than waiting 2 s, because int to int beats int to float in overload
        /// resolution.
        /// </summary>
        public void SetApplause(int excludePlayer, float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (allPlayers[i].index != excludePlayer)
                {
                    if (delay <= 0.0f)
                    {
                        allPlayers[i].avatar.Clap();
                    }
                    else
                    {
                        allPlayers[i].avatar.Invoke("Clap", count * delay);
                        // count grows only for players actually scheduled, so the excluded player
                        // leaves no gap in the timing.
                        count++;
                    }
                }
            }
        }



        /// <summary>
        /// Same three-way scheme as SetApplause, calling GuessInCorrect on each avatar.
        /// </summary>
        public void SetSad(float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (delay <= 0.0f)
                {
                    allPlayers[i].avatar.GuessInCorrect();
                }
                else
                {
                    allPlayers[i].avatar.Invoke("GuessInCorrect", count * delay);
                    count++;
                }
            }
        }

        /// <summary>
        /// The listed-index form here also staggers by position in players, not by matches found.
        /// </summary>
        public void SetSad(float delay = 0.0f, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }
                    if (players[i] == allPlayers[j].index)
                    {
                        if (delay <= 0.0f)
                        {
                            allPlayers[j].avatar.GuessInCorrect();
                        }
                        else
                        {
                            allPlayers[j].avatar.Invoke("GuessInCorrect", i * delay);
                        }
                        break;
                    }
                }
            }
        }

        public void SetSad(int excludePlayer, float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (allPlayers[i].index != excludePlayer)
                {
                    if (delay <= 0.0f)
                    {
                        allPlayers[i].avatar.GuessInCorrect();
                    }
                    else
                    {
                        allPlayers[i].avatar.Invoke("GuessInCorrect", count * delay);
                        count++;
                    }
                }
            }
        }




        /// <summary>
        /// Anticipation follows the identical all, listed and exclude pattern; only the avatar
        /// method name differs.
        /// </summary>
        public void SetAnticipation(float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (delay <= 0.0f)
                {
                    allPlayers[i].avatar.Anticipation();
                }
                else
                {
                    allPlayers[i].avatar.Invoke("Anticipation", count * delay);
                    count++;
                }
            }
        }

        public void SetAnticipation(float delay = 0.0f, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }

                    if (players[i] == allPlayers[j].index)
                    {
                        if (delay <= 0.0f)
                        {
                            allPlayers[j].avatar.Anticipation();
                        }
                        else
                        {
                            allPlayers[j].avatar.Invoke("Anticipation", i * delay);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The excluded player leaves no gap in the stagger, as in the SetApplause exclude form.
        /// </summary>
        public void SetAnticipation(int excludePlayer, float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (allPlayers[i].index != excludePlayer)
                {
                    if (delay <= 0.0f)
                    {
                        allPlayers[i].avatar.Anticipation();
                    }
                    else
                    {
                        allPlayers[i].avatar.Invoke("Anticipation", count * delay);
                        count++;
                    }
                }
            }
        }




        /// <summary>
        /// Same pattern again, driving MakeReadyToGuess.
        /// </summary>
        public void SetMakeReadyToGuess(float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (delay <= 0.0f)
                {
                    allPlayers[i].avatar.MakeReadyToGuess();
                }
                else
                {
                    allPlayers[i].avatar.Invoke("MakeReadyToGuess", count * delay);
                    count++;
                }
            }
        }

        public void SetMakeReadyToGuess(float delay = 0.0f, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }

                    if (players[i] == allPlayers[j].index)
                    {
                        if (delay <= 0.0f)
                        {
                            allPlayers[j].avatar.MakeReadyToGuess();
                        }
                        else
                        {
                            allPlayers[j].avatar.Invoke("MakeReadyToGuess", i * delay);
                        }
                        break;
                    }
                }
            }
        }

        public void SetMakeReadyToGuess(int excludePlayer, float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (allPlayers[i].index != excludePlayer)
                {
                    if (delay <= 0.0f)
                    {
                        allPlayers[i].avatar.MakeReadyToGuess();
                    }
                    else
                    {
                        allPlayers[i].avatar.Invoke("MakeReadyToGuess", count * delay);
                        count++;
                    }
                }
            }
        }




        /// <summary>
        /// Nothing here cancels earlier Invoke calls, so an avatar still waiting on a delayed
        /// reaction will run it after an immediate SetIdle.
        /// </summary>
        public void SetIdle(float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (delay <= 0.0f)
                {
                    allPlayers[i].avatar.Idle();
                }
                else
                {
                    allPlayers[i].avatar.Invoke("Idle", count * delay);
                    count++;
                }
            }
        }

        public void SetIdle(float delay = 0.0f, params int[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                for (int j = 0; j < allPlayers.Count; j++)
                {
                    if (!IsValidPlayer(allPlayers[j]))
                    {
                        continue;
                    }

                    if (players[i] == allPlayers[j].index)
                    {
                        if (delay <= 0.0f)
                        {
                            allPlayers[j].avatar.Idle();
                        }
                        else
                        {
                            allPlayers[j].avatar.Invoke("Idle", i * delay);
                        }
                        break;
                    }
                }
            }
        }

        public void SetIdle(int excludePlayer, float delay = 0.0f)
        {
            int count = 0;
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (!IsValidPlayer(allPlayers[i]))
                {
                    continue;
                }

                if (allPlayers[i].index != excludePlayer)
                {
                    if (delay <= 0.0f)
                    {
                        allPlayers[i].avatar.Idle();
                    }
                    else
                    {
                        allPlayers[i].avatar.Invoke("Idle", count * delay);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Rejects null entries, which in Unity also covers destroyed objects still held in the
        /// list, and players for whom HaveJoined returns false.
        /// </summary>
        private bool IsValidPlayer(scr_audiencePlayer player)
        {
            if (player == null || !player.HaveJoined())
            {
                return false;
            }

            return true;
        }
    }
}
