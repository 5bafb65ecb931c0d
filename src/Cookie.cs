/*
 * The cookie store that the game's requests carry the login token in. In this build the requests go
 * through NetworkManager, which keeps the token it sends as m_Token.
 */
public static class Cookie
{
	public static void setCookieToken(string token)
	{
		Singleton<NetworkManager>.I.m_Token = token;
	}
}
