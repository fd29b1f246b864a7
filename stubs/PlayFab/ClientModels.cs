// Stand-in for PlayFab's client models (PlayFab.ClientModels): plain, in-memory, not the real service; only the fields the project uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	// Sign-in

	public class LoginWithCustomIDRequest
	{
		public string CustomId;
		/// <summary>
		/// This stub's LoginWithCustomID ignores this flag and creates an account for any unknown
		/// CustomId, whereas PlayFab creates one only when it is true and otherwise answers that
		/// the account was not found.
		/// </summary>
		public bool? CreateAccount;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public bool NewlyCreated;
	}

	// Display name and user data

	public class UpdateUserTitleDisplayNameRequest
	{
		public string DisplayName;
	}

	public class UpdateUserTitleDisplayNameResult
	{
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult
	{
	}

	public class GetUserDataRequest
	{
		public string PlayFabId;
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	// Gold, inventory, catalog, purchases

	public class AddUserVirtualCurrencyRequest
	{
		public string VirtualCurrency;
		public int Amount;
	}

	public class ModifyUserVirtualCurrencyResult
	{
		public int Balance;
	}

	public class GetUserInventoryRequest
	{
	}

	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string DisplayName;
	}

	public class GetCatalogItemsRequest
	{
		public string CatalogVersion;
	}

	public class GetCatalogItemsResult
	{
		public List<CatalogItem> Catalog;
	}

	public class CatalogItem
	{
		public string ItemId;
		public string DisplayName;
		public Dictionary<string, uint> VirtualCurrencyPrices;
	}

	public class PurchaseItemRequest
	{
		public string ItemId;
		public string VirtualCurrency;
		public int Price;
		public string CatalogVersion;
	}

	public class PurchaseItemResult
	{
	}

	// Statistics and leaderboard

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult
	{
	}

	public class GetPlayerStatisticsRequest
	{
	}

	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class GetLeaderboardAroundPlayerRequest
	{
		public string StatisticName;
		public int? MaxResultsCount;
	}

	public class GetLeaderboardAroundPlayerResult
	{
		public List<PlayerLeaderboardEntry> Leaderboard;
	}

	public class PlayerLeaderboardEntry
	{
		public string PlayFabId;
		public string DisplayName;
		public int StatValue;
		public int Position;
	}
}
