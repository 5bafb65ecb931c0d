/*
 * Starting a crusade floor; the reply is a generated quest (QuestGenerateModel).
 */
public class CrusadeGenerateModel
{
	public static string URL = "ajax/crusade/generate";
}
