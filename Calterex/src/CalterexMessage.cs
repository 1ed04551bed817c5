/*
 * Carries one dialog request: its text, its display mode (one of the MSGID values) and a progress
 * value, plus the button codes a dialog reports back.
 */
namespace Calterex
{
	public class CalterexMessage
	{
		public const int MSGID_NONE		= 0;
		public const int MSGID_OK		= 1;
		public const int MSGID_YESNO	= 2;
		public const int MSGID_WAIT		= 3;

		public const int BUTTON_OK		= 1;
		public const int BUTTON_YES		= 2;
		public const int BUTTON_NO		= 3;

		public string	text;
		public int		mode;
		public float   progress;

		public void Reset()
		{
			text = "";
			mode = 0;
			progress = 0.0f;
		}
	}
} // Calterex
