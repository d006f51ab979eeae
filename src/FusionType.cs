public enum FusionType
{
	/// <summary>
	/// Numbering starts at 1; substance (0) and skill (3) are FusionSelectMonsterController's list modes.
	/// </summary>
	home = 1,
	enhance,
	inherit,
	limitBreak,
	substance = 0, skill = 3,
};
