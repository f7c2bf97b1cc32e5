/*
 * Wraps a result of any type with a status and a message title and text. A new instance starts as
 * Succes with empty strings and a default Result, so only failures need their fields set.
 */
namespace SybeDex.DAL.Data
{
	public class DataResponse<T>
	{
		private DataResponseType _type;
		private string _messageTitle;
		private string _message;
		private T _result;

		public DataResponse()
		{
			MessageTitle = "";
			Message = "";
			Type = DataResponseType.Succes;
		}

		public DataResponseType Type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}

		public string MessageTitle
		{
			get
			{
				return _messageTitle;
			}

			set
			{
				_messageTitle = value;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}

			set
			{
				_message = value;
			}
		}

		public T Result
		{
			get
			{
				return _result;
			}

			set
			{
				_result = value;
			}
		}
	}
}
