/*
 * Checks a message box's open and close tweens: the box turns Ready only after a second of play,
 * and its button's callback fires only once the close tween has run.
 */
using Xunit;

/// <summary>Popups open and close through their tweens.</summary>
public class PopupTests
{
	[Fact]
	public void AMessageBoxOpensThroughItsTweenAndItsButtonClosesItAfterTheCloseTween()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			bool clicked = false;
			MessageBox box = MessageBox.Show("Title", "Body", "OK", null, false, () => clicked = true);
			Assert.False(box.Ready);
			player.Command("wait 1");
			Assert.True(box.Ready);
			Assert.Contains("messageLabel label=\"Body\"", player.Dump());

			UICamera.SimulateClick(box.button1.gameObject);
			UnityEngine.Engine.RunFrames(2);
			// Two frames after the click are too few for the close tween, so the callback has not
			// fired yet and the box is still active.
			Assert.False(clicked);
			Assert.True(box.gameObject.activeSelf);

			player.Command("wait 1");
			Assert.True(clicked);
			Assert.DoesNotContain("label=\"Body\"", player.Dump());
		}
	}
}
