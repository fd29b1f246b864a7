// Stand-in for PlayFab's client API: a plain in-memory sign-in, economy and statistics server, not the real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	public class PlayFabError
	{
		public string ErrorMessage;
		/// <summary>
		/// A plain string in this stub, whereas PlayFab's PlayFabError holds ErrorDetails as a
		/// dictionary from field name to a list of messages and also carries an Error code and HTTP
		/// status, which this stub leaves out.
		/// </summary>
		public string ErrorDetails;
	}

	public static class PlayFabClientAPI
	{
		// Host switch (example/ and tests only; the game never sets it). Goes back to false on UnityHost.OnReset.
		public static bool realMoneyPaymentAccepted;  // billing answers paid for purchases not priced in "DR"


		const string Gold = "DR";

		class Account
		{
			public string playFabId;
			public string displayName;
			public Dictionary<string, string> data = new Dictionary<string, string>();
			public int gold;
			public List<string> inventory = new List<string>();
			public List<string> statOrder = new List<string>();
			public Dictionary<string, int> stats = new Dictionary<string, int>();
			public Dictionary<string, long> statStamp = new Dictionary<string, long>();
		}

		class CatalogEntry
		{
			public string itemId;
			public string displayName;
			public Dictionary<string, uint> prices;
		}

		static Dictionary<string, Account> accountsByCustomId = new Dictionary<string, Account>();
		static List<Account> accounts = new List<Account>();
		static Account signedIn;
		static long stamp;

		static string catalogVersion;
		static int startGold;
		static List<CatalogEntry> catalog;

		static PlayFabClientAPI()
		{
			UnityEngine.UnityHost.OnReset += Reset;
		}

		internal static void Reset()
		{
			accountsByCustomId.Clear();
			accounts.Clear();
			signedIn = null;
			stamp = 0;
			realMoneyPaymentAccepted = false;
		}

		// ---- sign-in

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Account account;
			bool created = false;
			if (!accountsByCustomId.TryGetValue(request.CustomId, out account))
			{
				LoadCatalog();
				account = new Account();
				account.playFabId = (0x5F0000 + accounts.Count + 1).ToString("X16");
				account.gold = startGold;
				accountsByCustomId[request.CustomId] = account;
				accounts.Add(account);
				created = true;
			}
			signedIn = account;
			answer(resultCallback, new LoginResult { PlayFabId = account.playFabId, NewlyCreated = created });
		}

		// ---- display name and user data

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request == null || string.IsNullOrEmpty(request.DisplayName))
			{
				Fail(errorCallback, "Invalid input parameters", "DisplayName is required");
				return;
			}
			signedIn.displayName = request.DisplayName;
			answer(resultCallback, new UpdateUserTitleDisplayNameResult());
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request != null && request.Data != null)
			{
				foreach (KeyValuePair<string, string> pair in request.Data)
					signedIn.data[pair.Key] = pair.Value;
			}
			answer(resultCallback, new UpdateUserDataResult());
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			// Request.PlayFabId and Keys are ignored here, so the signed-in player's whole data
			// always comes back, whereas PlayFab reads the data of the player named in the request
			// and, when Keys is set, returns only those keys.
			Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
			foreach (KeyValuePair<string, string> pair in signedIn.data)
				data[pair.Key] = new UserDataRecord { Value = pair.Value };
			answer(resultCallback, new GetUserDataResult { Data = data });
		}

		// ---- gold, inventory, catalog, purchases

		public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request == null || request.VirtualCurrency != Gold)
			{
				Fail(errorCallback, "Virtual currency not found", "the title's only currency is " + Gold);
				return;
			}
			signedIn.gold += request.Amount;
			answer(resultCallback, new ModifyUserVirtualCurrencyResult { Balance = signedIn.gold });
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			LoadCatalog();
			List<ItemInstance> inventory = new List<ItemInstance>();
			foreach (string itemId in signedIn.inventory)
			{
				CatalogEntry entry = catalog.First(e => e.itemId == itemId);
				inventory.Add(new ItemInstance { ItemId = entry.itemId, DisplayName = entry.displayName });
			}
			Dictionary<string, int> currencies = new Dictionary<string, int>();
			currencies[Gold] = signedIn.gold;
			answer(resultCallback, new GetUserInventoryResult { Inventory = inventory, VirtualCurrency = currencies });
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (!KnownCatalog(request == null ? null : request.CatalogVersion, errorCallback)) return;
			List<CatalogItem> items = new List<CatalogItem>();
			foreach (CatalogEntry entry in catalog)
			{
				items.Add(new CatalogItem
				{
					ItemId = entry.itemId,
					DisplayName = entry.displayName,
					VirtualCurrencyPrices = new Dictionary<string, uint>(entry.prices)
				});
			}
			answer(resultCallback, new GetCatalogItemsResult { Catalog = items });
		}

		// In "DR" (gold): the price must be the catalog's and the balance must cover it; the gold is taken.
		// Any other currency is real money, paid through the store's billing: unpaid unless realMoneyPaymentAccepted.
		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request == null)
			{
				Fail(errorCallback, "Invalid input parameters", "request is required");
				return;
			}
			if (!KnownCatalog(request.CatalogVersion, errorCallback)) return;
			CatalogEntry entry = catalog.FirstOrDefault(e => e.itemId == request.ItemId);
			if (entry == null)
			{
				Fail(errorCallback, "Item not found", "no item " + request.ItemId + " in catalog " + catalogVersion);
				return;
			}
			// With any currency other than DR, this stub checks neither the price nor whether the
			// item is priced in that currency, so the item is granted at any price once
			// realMoneyPaymentAccepted is set, whereas PlayFab's PurchaseItem rejects a currency
			// or price that the catalog item does not list.
			if (request.VirtualCurrency == Gold)
			{
				uint price;
				if (!entry.prices.TryGetValue(Gold, out price) || request.Price < 0 || price != (uint)request.Price)
				{
					Fail(errorCallback, "Wrong price", entry.itemId + " is not priced " + request.Price + " " + Gold);
					return;
				}
				if (signedIn.gold < request.Price)
				{
					Fail(errorCallback, "Insufficient funds", entry.itemId + " costs " + price + " " + Gold + ", balance " + signedIn.gold);
					return;
				}
				signedIn.gold -= request.Price;
			}
			else if (!realMoneyPaymentAccepted)
			{
				Fail(errorCallback, "Payment not completed", "real money purchase (" + request.VirtualCurrency + ") not paid");
				return;
			}
			signedIn.inventory.Add(entry.itemId);
			answer(resultCallback, new PurchaseItemResult());
		}

		// ---- statistics and leaderboard

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request == null || request.Statistics == null || request.Statistics.Any(s => s == null || string.IsNullOrEmpty(s.StatisticName)))
			{
				Fail(errorCallback, "Invalid input parameters", "each statistic needs a StatisticName");
				return;
			}
			foreach (StatisticUpdate update in request.Statistics)
			{
				int old;
				bool known = signedIn.stats.TryGetValue(update.StatisticName, out old);
				if (!known)
					signedIn.statOrder.Add(update.StatisticName);
				if (!known || old != update.Value)
					signedIn.statStamp[update.StatisticName] = ++stamp;	// ties rank whoever reached the value first
				signedIn.stats[update.StatisticName] = update.Value;
			}
			answer(resultCallback, new UpdatePlayerStatisticsResult());
		}

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			List<StatisticValue> statistics = new List<StatisticValue>();
			foreach (string name in signedIn.statOrder)
				statistics.Add(new StatisticValue { StatisticName = name, Value = signedIn.stats[name] });
			answer(resultCallback, new GetPlayerStatisticsResult { Statistics = statistics });
		}

		// Every player having the statistic, highest first (Position from 0); at most MaxResultsCount (default 10)
		// entries, the signed-in player near the middle (the top of the board if the player has no value).
		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			if (!SignedIn(errorCallback)) return;
			if (request == null || string.IsNullOrEmpty(request.StatisticName))
			{
				Fail(errorCallback, "Invalid input parameters", "StatisticName is required");
				return;
			}
			string name = request.StatisticName;
			int max = Math.Max(1, Math.Min(100, request.MaxResultsCount ?? 10));
			List<Account> ranking = accounts
				.Where(a => a.stats.ContainsKey(name))
				.OrderByDescending(a => a.stats[name])
				.ThenBy(a => a.statStamp[name])
				.ToList();
			int me = Math.Max(0, ranking.IndexOf(signedIn));
			int start = Math.Max(0, Math.Min(me - max / 2, ranking.Count - max));
			List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry>();
			for (int i = start; i < ranking.Count && i < start + max; i++)
			{
				board.Add(new PlayerLeaderboardEntry
				{
					PlayFabId = ranking[i].playFabId,
					DisplayName = ranking[i].displayName,
					StatValue = ranking[i].stats[name],
					Position = i
				});
			}
			answer(resultCallback, new GetLeaderboardAroundPlayerResult { Leaderboard = board });
		}

		// ---- helpers

		static bool SignedIn(Action<PlayFabError> errorCallback)
		{
			if (signedIn != null) return true;
			Fail(errorCallback, "Must be logged in to call this method", "no player signed in");
			return false;
		}

		static bool KnownCatalog(string version, Action<PlayFabError> errorCallback)
		{
			LoadCatalog();
			if (version == null || version == catalogVersion) return true;	// none given: the title's primary catalog
			Fail(errorCallback, "Catalog version not found", "the title's catalog is " + catalogVersion);
			return false;
		}

		// Answers on the next frame, in the order asked, as a server's replies arrive.
		static void answer<T>(Action<T> callback, T result)
		{
			UnityEngine.UnityHost.Post(() =>
			{
				try
				{
					callback?.Invoke(result);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			});
		}

		static void Fail(Action<PlayFabError> errorCallback, string message, string details)
		{
			answer(errorCallback, new PlayFabError { ErrorMessage = message, ErrorDetails = details });
		}

		// catalog.json, embedded in this assembly; read once (it never changes).
		static void LoadCatalog()
		{
			if (catalog != null) return;
			System.Reflection.Assembly assembly = typeof(PlayFabClientAPI).Assembly;
			string resource = assembly.GetManifestResourceNames().First(n => n.EndsWith("catalog.json", StringComparison.OrdinalIgnoreCase));
			string json;
			using (Stream stream = assembly.GetManifestResourceStream(resource))
			using (StreamReader reader = new StreamReader(stream))
				json = reader.ReadToEnd();
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
			{
				JsonElement root = doc.RootElement;
				List<CatalogEntry> entries = new List<CatalogEntry>();
				foreach (JsonElement item in root.GetProperty("items").EnumerateArray())
				{
					CatalogEntry entry = new CatalogEntry
					{
						itemId = item.GetProperty("itemId").GetString(),
						displayName = item.GetProperty("displayName").GetString(),
						prices = new Dictionary<string, uint>()
					};
					foreach (JsonProperty price in item.GetProperty("prices").EnumerateObject())
						entry.prices[price.Name] = price.Value.GetUInt32();
					entries.Add(entry);
				}
				catalogVersion = root.GetProperty("catalogVersion").GetString();
				startGold = root.GetProperty("startGold").GetInt32();
				catalog = entries;
			}
		}
	}
}
