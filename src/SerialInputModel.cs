/// <summary>
/// Sends an id and a serial code to the serial input path and decodes a single message string in
/// reply.
/// </summary>
public class SerialInputModel : BaseModel {
	public SerialInputModel.Param result = new SerialInputModel.Param();
	public class Param {
		public string message;
	}

	public class Request {
		public int id;

		public string code;

		public static string URL = "ajax/serial/input";
	}
}
