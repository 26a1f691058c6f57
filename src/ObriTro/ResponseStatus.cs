/*
 * Status code, message and server time of a reply; the default constructor sets the code to
 * UNKNOWN.
 */
namespace ObriTro {
	public class ResponseStatus {
		public StatusCode status_no;
		public string status_message;
		public double time; //server time
		public ResponseStatus() {status_no = StatusCode.UNKNOWN;}
		public ResponseStatus(StatusCode code, string msg) 
		{
			status_no = code;
			status_message = msg;
		}	
	}
}
