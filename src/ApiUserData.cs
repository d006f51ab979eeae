/// <summary>
/// Models for per-feature unlock values and for an avatar selection with its profile.
/// </summary>
public class UnlockedStatus : Model {
	public int bank_cafe;
	public int pumpkin;
	public int pvp;
	public int mix;
}

public class AvatarSelection : Model {
	public int avatar_type;
	public string avatar;
	public AvatarProfile avatar_profile;
}
