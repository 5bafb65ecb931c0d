/*
 * Request body for completing town missions: page, type and the ids of the missions.
 */
using System.Collections.Generic;

public class TownMissionCompleteSendParam {
	public int page;

	public int type;

	public List<string> ids = new List<string>();
}
