/*
 * Accumulates named integer statistics, both globally and per player, and notifies listeners after
 * each change. AddStatistic adds the value to the stored total, or stores the value itself when
 * the name is new. Only when GlobalCallbackSystem reports listeners does it fill a pooled helper
 * with the name, old total and new total, invoke the callback and release the helper. Reads return
 * 0 for unknown names or players. GetStatAllPlayers sums one statistic over every player.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_StatisticTracker : Singleton<ZS_StatisticTracker>
{
	private Dictionary<string, int> statistics = new Dictionary<string, int>();
	private Dictionary<PlayerIdentity, Dictionary<string, int>> statisticsForPlayer = new Dictionary<PlayerIdentity, Dictionary<string, int>>();

	public int GetStat(string statName) {
		int value;
		if(!statistics.TryGetValue(statName, out value)) {
			return 0;
		}
		return value;
	}

	public int GetStat(PlayerIdentity player, string statName) {
		int value = 0;
		Dictionary<string, int> dictionary;
		if(statisticsForPlayer.TryGetValue(player, out dictionary)) {
			dictionary.TryGetValue(statName, out value);
		}
		return value;
	}

	public int GetStatAllPlayers(string statName) {
		int value = 0;
		foreach(var keyValue in statisticsForPlayer) {
			if(statisticsForPlayer[keyValue.Key].TryGetValue(statName, out int playerValue)) {
				value += playerValue;
			}
		}
		return value;
	}

	public void AddStatistic(string statName, int value) {
		// For a new name TryGetValue leaves oldValue at 0, so the callback reports 0 as the
		// previous total. Example: adding 1 and then 1 reports 0 to 1, then 1 to 2.
		if(!statistics.TryGetValue(statName, out int oldValue)) {
			statistics[statName] = value;
		}
		else {
			value += oldValue;
			statistics[statName] = value;
		}

		if(GlobalCallbackSystem.ShouldCall<ZS_IOnStatisticChanged>()) {
			var callbackStruct = ObjectPoolingSystem.GetInstance<ZS_IOnStatisticChangedHelper>();

			callbackStruct.Update(statName, oldValue, value);
			GlobalCallbackSystem.CallCallback<ZS_IOnStatisticChanged>(callbackStruct);
			callbackStruct.Release();
		}
	}

	public void AddStatistic(PlayerIdentity player, string statName, int value) {
		int oldValue = 0;
		Dictionary<string, int> dictionaryForPlayer = null;
		if(statisticsForPlayer.TryGetValue(player, out dictionaryForPlayer)) {
			if(!dictionaryForPlayer.TryGetValue(statName, out oldValue)) {
				dictionaryForPlayer[statName] = value;
			}
			else {
				value += oldValue;
				dictionaryForPlayer[statName] = value;
			}
		}
		else {
			// A player's first statistic creates that player's dictionary, and oldValue stays 0.
			dictionaryForPlayer = new Dictionary<string, int>();
			dictionaryForPlayer[statName] = value;
			statisticsForPlayer[player] = dictionaryForPlayer;
		}

		if(GlobalCallbackSystem.ShouldCall<ZS_IOnStatisticChangedForPlayer>()) {
			var callbackStruct = ObjectPoolingSystem.GetInstance<ZS_IOnStatisticChangedForPlayerHelper>();

			callbackStruct.Update(player, statName, oldValue, value);
			GlobalCallbackSystem.CallCallback<ZS_IOnStatisticChangedForPlayer>(callbackStruct);
			callbackStruct.Release();
		}
	}
}
