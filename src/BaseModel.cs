/*
 * Base of every reply model. The API server answers a JSON object whose "error" field carries the
 * result code (0 on success) and whose "result" field fills the derived model's result. When a
 * request fails on this side, NetworkManager sets error to the matching negative code instead.
 */
public class BaseModel
{
	public int error;

	public App.Network.Error Error
	{
		get { return (App.Network.Error)error; }
	}
}
