using UnityEngine;

namespace Tools
{
	public class Messages
	{
		private string[] _messages;

		//Constructor, _messages is read from 'messages' and split at char '|' for each message
        /// <summary>
        /// Initializes a new instance of the <see cref="Tools.Messages"/> class.
        /// </summary>
        /// <param name='messages'>
        /// Contains the same format as csv files, i.e. a '|' (vertical bar) separates each value
        /// </param>
		public Messages(string messages)
		{
			// An empty input still gives one empty message, so Length is never zero.
			_messages = messages.Split('|');
		}

		//Number of messages in list
		public int Length {
			get { return _messages.Length; }
		}

		//Access indexed message
		public string this[int i] {
			get { return _messages[i]; }
		}

		//Get random message from list
		public string GetRandomMessage {
			// Random.Range with int arguments excludes the upper bound, so every index from 0 to
			// Length - 1 can be picked.
			get { return _messages[Random.Range (0, Length)]; }
		}
	}
}
