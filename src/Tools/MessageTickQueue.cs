using UnityEngine;
using System.Collections.Generic;

namespace Tools
{
    /// <summary>
    /// This class makes it possible to queue messages in a 'ticker' style system
    /// </summary>
    public class MessageTickQueue
    {
        // Metrics

        public struct MessageTick
        {
            public string _message;
            public float _time;

            public override string ToString()
            {
                return _message + " : " + _time;
            }
        }

        // Members

        public float TimeToShow = 20.0f;

        /// <summary>
        /// Ring buffer: _msgEnd is the slot of the newest message and _msgStart the oldest. Slot 0
        /// is never written by the first add because the end index is advanced before writing.
        /// </summary>
        protected MessageTick[] _messages;
        protected int _msgStart;
        protected int _msgEnd;
        protected bool _hasChanged;
        protected string _lastIndices = ".";

        // Implementation

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='size'>
        /// Size.
        /// </param>
        public MessageTickQueue(int size)
        {
            _messages = new MessageTick[size];
        }

        /// <summary>
        /// Adds the message to queue.
        /// </summary>
        /// <param name='msg'>
        /// Message.
        /// </param>
        public void AddMessageToQueue(string msg)
        {
            _msgEnd++;
            if (_msgEnd >= _messages.Length)
            {
                _msgEnd = 0;
            }
            // When the buffer is full the oldest entry is dropped by moving the start past the
            // slot about to be overwritten.
            if (_msgEnd == _msgStart)
            {
                _msgStart++;
                if (_msgStart >= _messages.Length)
                {
                    _msgStart = 0;
                }
            }
            _messages[_msgEnd]._message = msg;
            _messages[_msgEnd]._time = TimeToShow;

            _hasChanged = true;
        }

        /// <summary>
        /// Appends the message to latest message. Useful for adding time stamps at the end of the message.
        /// </summary>
        /// <param name='msg'>
        /// Message.
        /// </param>
        public void AppendMessageToQueue(string msg)
        {
            // Writes to the most recent slot and resets its timer; before any add that is slot 0,
            // which holds an empty, expired entry.
            _messages[_msgEnd]._message += msg;
            _messages[_msgEnd]._time = TimeToShow;

            _hasChanged = true;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has changed values since the last message output.
        /// </summary>
        public bool HasChanged
        {
            get { return _hasChanged; }
        }

        /// <summary>
        /// Updates the time. This method should be called every frame.
        /// </summary>
        /// <param name='deltaTime'>
        /// Delta time.
        /// </param>
        public void UpdateTime(float deltaTime)
        {
            // The indices of visible messages are joined into a string so a change in which
            // messages are shown can be found by one comparison with the previous frame.
            string indices = string.Empty;

            for (int i = 0; i < _messages.Length; ++i)
            {
                int idx = (i + _msgStart) % _messages.Length;

                _messages[idx]._time -= deltaTime;

                if( _messages[idx]._time > 0.0f )
                {
                    indices += idx;
                }
            }

            bool hasChanged = (_lastIndices != indices);

            // OR-ed in so a change flagged by an add survives until GetMessages clears it.
            _hasChanged |= hasChanged;

            _lastIndices = indices;
        }

        /// <summary>
        /// Return the messages in the queue concatenated by \n
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/>
        /// </returns>
        public string GetMessages()
        {
            // Reading the messages resets the flag; the next change sets it again.
            _hasChanged = false;

            bool isFirst = true;
            string msgs = string.Empty;
            for (int i = 0; i < _messages.Length; ++i)
            {
                int idx = (i + _msgStart) % _messages.Length;

                if (_messages[idx]._time > 0.0f)
                {
                    if( !isFirst )
                    {
                        msgs += '\n';
                    }
                    else
                    {
                        isFirst = false;
                    }
                    msgs += _messages[idx]._message;
                }
            }

            return msgs;
        }

        /// <summary>
        /// Fills an existing list with messages
        /// </summary>
        /// <param name='messages'>
        /// Messages.
        /// </param>
        public void GetMessageList(ref List<string> messages)
        {
            messages.Clear();

            for (int i = 0; i < _messages.Length; ++i)
            {
                int idx = (i + _msgStart) % _messages.Length;

                if (_messages[idx]._time > 0.0f)
                {
                    messages.Add(_messages[idx]._message);
                }
            }
        }

        /// <summary>
        /// Clears the queue.
        /// </summary>
        public void ClearQueue()
        {
            for (int i = 0; i < _messages.Length; ++i)
            {
                // Only the timers are cleared; texts and ring positions stay, so an
                // AppendMessageToQueue afterwards extends the old newest text.
                _messages[i]._time = 0.0f;
            }
        }
    }
}
