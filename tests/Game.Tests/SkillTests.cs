using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The skill button in battle: a skill plays its action and, once that action is over, can be used again; each use
// costs the skill's SP, and with too little SP left the button shows its not-enough-SP mark and a tap fires nothing.
public class SkillTests : ScreenTest
{
	[Fact]
	public void TheSkillButtonPlaysTheSkillAgainAfterItsActionUntilTheSpRunsShort()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		GameObject button = GameObject.Find("UI_SkillButton00");
		GameObject notEnoughSp = button.GetComponent<UI_SkillButton>().NotEnoughSpIcon;
		// The card's skill (Cross Slash) costs 30 of its 100 SP.
		foreach (int spLeft in new[] { 70, 40, 10 })
		{
			Assert.False(notEnoughSp.activeSelf);
			Assert.True(UICamera.Click(button));
			Assert.True(player.IsDuringActionSkill());
			Assert.Equal(spLeft, (int)player.Sp);
			Assert.True(OutGameTests.RunUntil(() => !(player.StateContext.CurrentState is CharacterStateAction)));
			EngineLoop.RunFrame();
		}
		Assert.True(notEnoughSp.activeSelf);
		Assert.True(UICamera.Click(button));
		Assert.False(player.IsDuringActionSkill());
		Assert.Equal(10, (int)player.Sp);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
