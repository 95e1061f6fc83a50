/*
 * Keeps the roster of match players and the local player. Players returns the internal list
 * itself, not a copy. IteratorDo applies a per-player update in insertion order and ignores its
 * return value.
 */
using System.Collections.Generic;
using UnityEngine;
using press;
using TsiU;
using RennoTro;
using message;

namespace Game
{
	public class MatchPlayerManager : TSingleton<MatchPlayerManager>
	{
		public delegate int MatchPlayerUpdater(MatchPlayer player, float gameTime, float deltaTime);
		
		public MatchPlayer SelfPlayer;
		private List<MatchPlayer> _players;
        public List<MatchPlayer> Players { get { return _players; } }
		
		public MatchPlayerManager()
		{
			_players = new List<MatchPlayer>();
		}
		
		/// <summary>
		/// Clears the roster only; SelfPlayer keeps its reference.
		/// </summary>
		public void Reset()
		{
			_players.Clear();
		}
		
		public void AddPlayer(MatchPlayer e)
		{
			_players.Add(e);
		}
		
        /// <summary>
        /// Linear search for the first player with a matching PlayerID; returns null when none
        /// matches.
        /// </summary>
        public MatchPlayer GetPlayer(int playerId)
        {
            foreach( var player in _players )
            {
                if( player.PlayerID == playerId )
                {
                    return player;
                }

            }

            return null;
        }

		public void IteratorDo(MatchPlayerUpdater updater, float gameTime, float deltaTime)
		{
			foreach(var player in _players)
			{
				updater(player, gameTime, deltaTime);
			}
		}
	}
}
