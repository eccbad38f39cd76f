/// <summary>
/// Names shared with the PlayFab title: user-data keys, title-data keys, store and catalog ids,
/// currency codes, item classes, the cloud-script function name, and the default values written
/// for a player who has none saved.
/// </summary>
public static class PlayfabKeys
{
    public const string COLOUR_KEY = "Colour";
    public const string GEAR_KEY = "Gear";
    public const string PLAYER_TYPE_KEY = "PlayerType";

    public static readonly string EQUIPED_DRIP_KEY = "EquipedDrip";
    public static readonly string EQUIPED_PARROT_KEY = "EquipedParrot";
    public static readonly string EQUIPED_MUSIC_KEY = "EquipedMusic";
    public static readonly string EQUIPED_CATCHPHRASE_KEY = "EquipedCatchphrase";
    public static readonly string OWNED_STOCK_KEY = "OwnedStocks";

    public static readonly string MESSAGE_OF_THE_DAY_KEY = "MessageOfTheDay";
    public static readonly string NOTIFICATION_OF_THE_DAY_KEY = "NotificationOfTheDay";
    public static readonly string IP_REFRESH = "IP_REFRESH";
    public static readonly string THRIFT_SHOP_NEXT_TIME_STAMP_KEY = "ThriftShopNextTimeStamp";
    public static readonly string WEEKLY_SHOP_NEXT_TIME_STAMP_KEY = "WeeklyShopNextTimeStamp";

    public static readonly string LANDFALL_CATALOG_KEY = "Landfall";
    public static readonly string THRIFTSHOP_PLAYFAB_STORE_ID_KEY = "ThriftShop";
    public static readonly string FEATURED_PLAYFAB_STORE_ID_KEY = "FeaturedShop";
    public static readonly string MONEYCOINS_CURRENCY_KEY = "MC";
    public static readonly string REAL_MONEY_KEY = "RM";
    public static readonly string MONEYCOINS_PLAYFAB_CLASS_KEY = "MoneyCoins";

    public static readonly string TMP_BATTLE_PASS_NAME = "BATTLEPASS_SEASON_1";
    public static readonly string BATTLE_PASS_ENTITY_OBJECT_KEY = "BattlepassStats";
    public static readonly string ON_BATTLE_PASS_PURCHASE_CLOUDSCRIPT = "onBattlepassPurchase";

    // Names of local key actions only, never sent to PlayFab.
    public static readonly string PLAYER_INVENTORY_GOT_KEY = "PlayerInventoryGot";
    public static readonly string FEATUREDSHOP_GOTTEN_KEY = "FeaturedShopGotten";
    public static readonly string THRIFTSHOP_GOTTEN_KEY = "ThriftShopGotten";

    // Drip is "itemID&colour" per gear slot, joined by '|'; catchphrase is
    // "phrase0|phrase1|phrase2|voiceID|pitch".
    public static readonly string STANDARD_DRIP = "NULL&0";
    public static readonly string STANDARD_PARROT = "PARROT_STANDARD";
    public static readonly string STANDARD_MUSIC = "MUSIC_STANDARD";
    public static readonly string STANDARD_CATCHPHRASE = "HELLO|GOOD GAME|WINNER|VOICE_STANDARD|1";
}
