/// <summary>
/// Display modes for posters, news and a battle guide, numbered 0 to 3.
/// </summary>
public enum DisplayMode
{
  PVPRewardPoster = 0,
  FarmerMarketPoster = 1,
  CandyHuntingNews = 2,
  BattleGuide = 3
}
