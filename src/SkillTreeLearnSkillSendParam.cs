/// <summary>
/// Request fields for learning skill no on card ucId, with a crystal flag and the current crystal
/// count.
/// </summary>
public class SkillTreeLearnSkillSendParam {
	public int no;

	public int useCrystalFlag;

	public int nowCrystal;

	public string ucId = string.Empty;
}
