/*
 * Request body holding present ids as strings; the list starts empty.
 */
using System.Collections.Generic;

public class PresentReceiveSendParam
{
	public List<string> ids = new List<string>();
}
