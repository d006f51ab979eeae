/*
 * Market data models. The market response carries currencies, items, posters and stories, and a
 * gacha result carries monsters and share data. MarketItemModel builds its resource keys from
 * market_id alone.
 */
using System.Collections.Generic;

public class FarmerMarketPosterModel : Model
{
    public int poster_id;
    public int if_read;
}

public class FarmerMarketModel : Model
{
    public int crystal;
    public int bonus_point;
    public List<MarketItemModel> items;
    public List<FarmerMarketPosterModel> posters;
    public GlobalStory[] global_stories;
}

public class FarmerMarketGachaModel : Model
{
    public List<MonsterStats> monsters;
    public ApiSocial.ShareBundle share_data;
}

public class MarketItemModel : Model
{
    public const string DEFAULT_IMAGE = "market";

    public string name;
    public int market_id;
    public int price;
    public int bonus_point;
    public int amount;
    public int cost_type;
    public string description;
    public int gacha_id;

    public string ResourceId {
        get {
            return market_id.ToString();
        }
    }

    public string IconTag {
        get {
            // IconTag and IconWithoutTag differ only in the folder prefix; e.g. market_id 12 gives
            // "FarmerMarket_PumpkinTag/12" and "FarmerMarket_PumpkinNotag/12", while ResourceId is
            // just "12".
            return "FarmerMarket_PumpkinTag/" + market_id.ToString();
        }
    }

    public string IconWithoutTag {
        get {
            return "FarmerMarket_PumpkinNotag/" + market_id.ToString();
        }
    }
}
