/*
 * Plain holder pairing any content object with a text label, without change notification.
 */
namespace RenveLix.Model
{
	public class AssignModel
	{
		private object _content;

		private string _text;

		public object Content
		{
			get
			{
				return _content;
			}
			set
			{
				_content = value;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}
	}
}
