/// <summary>
/// Carries a single ucId string, which starts empty rather than null.
/// </summary>
public class SkillTreeListSendParam {
	public string ucId = string.Empty;
}
