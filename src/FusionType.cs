public enum FusionType
{
	/// <summary>
	/// Numbering starts at 1, so default(FusionType), which is 0, names no member.
	/// </summary>
	home = 1,
	enhance,
	inherit,
	limitBreak,
};
