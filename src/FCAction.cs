/// <summary>
/// What a tap on a fusion list cell does, as the int buttonAction the Fusion screen gives its
/// FusionSelectMonsterController: 0 on the home listing, 1 on the listing where materials or
/// skills are picked. Other codes (2, the confirm listing) remove the tapped pick.
/// </summary>
public enum FCAction
{
	DO_NOTHING = 0,
	DO_SOURCE_MATERIAL = 1
}
