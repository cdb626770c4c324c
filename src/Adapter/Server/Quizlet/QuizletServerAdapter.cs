/*
 * Queries a flashcard web API for card sets and their cards and turns the JSON replies into plain
 * objects. GetQuizletListByThemeOrCreator and GetQuizletById each build a request URL from the
 * base address and client ID, fetch the body through GetServerResponse, parse it with MiniJSON and
 * copy chosen fields into ServletEntry or ServletCard objects. GetServerResponse reads the stream
 * in chunks through ReadBuffer, which uses one byte buffer and one UTF-8 decoder held by the
 * instance, so requests on one instance must run one after another. Init is static and registers a
 * process-wide certificate check for HTTPS requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnityEngine;
using MiniJSON;
using MathExtension;

namespace Adapter.Server.Quizlet
{
	// see for getting set contents
	// https://quizlet.com/subject/[set name]/
	// https://api.quizlet.com/2.0/sets/1016360?client_id=[client id]&whitespace=1

	
	public class QuizletServerAdapter
	{
		public class ServletEntry
		{
			/// <summary>
			/// List of search results whose ToString reports count and capacity, e.g. "3 (4)".
			/// </summary>
			public class List: System.Collections.Generic.List<ServletEntry> 
			{
				public override string ToString()
				{
					
					return this.Count+" ("+Capacity+")";
				}
			}
			
			public string _id;
			public string _title;
			public string _creator;
			public string _description;
			
			public override string ToString()
			{
				return _id+":"+_creator+"\n"+_title+"\n\n"+_description;
			}
		}
		
		public class ServletCard
		{
			public string term;
			public string definition;
			public string photoUrl;
			public int2 photoSize;
		}
		
		
		/// <summary>
		/// Read once when the type is initialized; the FLASHCARD_SERVER environment variable
		/// replaces the default. Request paths are appended directly as "2.0/...", so the value
		/// needs a trailing slash.
		/// </summary>
		private static readonly string _serverBaseAddress = Environment.GetEnvironmentVariable("FLASHCARD_SERVER") ?? "https://api.quizlet.com/";
		public string _clientID = "YOUR_QUIZLET_CLIENT_ID";
		/// <summary>
		/// Chunk size for each stream read, reused by every request made through this instance.
		/// </summary>
		private byte[] buffer = new byte[16384];
		private Decoder decoder = Encoding.UTF8.GetDecoder();
		
		public QuizletServerAdapter()
		{
		}
		
		private void DebugLogResponse(string response)
		{
			Debug.Log("server response:\n-------------------------------------\n"+response+"\n-------------------------------------\n\n\n\n");
		}
		
		public static void Init()
		{
            // Adds to ServicePointManager's callbacks, so it affects every HTTPS request in the
            // process; calling Init twice adds a second copy.
            ServicePointManager.ServerCertificateValidationCallback += 
                new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate(object o,
                                 X509Certificate certificate, 
                                 X509Chain chain,
                                 System.Net.Security.SslPolicyErrors errors)
                {
                    // A certificate passes only when the platform reported no policy errors.
                    return errors == System.Net.Security.SslPolicyErrors.None;
                }
            );

        }
		
		public ServletEntry.List GetQuizletListByThemeOrCreator(string theme, string creator)
		{
			return GetQuizletListByThemeOrCreator(theme, creator, false);
		}
		
		/// <summary>
		/// filter by theme and creator(=author/owner).
		/// theme may be a term, a set name, or a description
		/// creator is the username (not the full name)
		/// theme and creator can be combined
		/// </summary>
		public ServletEntry.List GetQuizletListByThemeOrCreator(string theme, string creator, bool debugOutput)
		{
			ServletEntry.List ret = new ServletEntry.List();
			// both are empty: won't return anything, since returned stuff too large 
			if(theme == string.Empty && creator == string.Empty) return ret;
			
			// Values are URL-escaped, so spaces or '&' in a filter stay part of its value.
			if(theme != string.Empty) theme = "&q="+Uri.EscapeDataString(theme);
			if(creator != string.Empty) creator = "&creator="+Uri.EscapeDataString(creator);

			// Example: theme "verbs" and creator "teacher1" give base +
			// "2.0/search/sets?client_id=ID&q=verbs&creator=teacher1"; whitespace=1 is added only
			// in debug mode. Only empty strings count as absent, so a null filter reaches
			// Uri.EscapeDataString, which throws.
			string request = _serverBaseAddress+"2.0/search/sets?client_id="+_clientID+theme+creator+(debugOutput?"&whitespace=1":string.Empty);
			if(debugOutput) DebugLogResponse(request+"\n");
			string response = GetServerResponse(request);
			if(debugOutput) DebugLogResponse(request+"\n"+response);
			
			// The reply must be a JSON object with a "sets" array, or dict is null or the cast
			// fails and an exception escapes. Convert.ToString turns a null field into an empty
			// string.
			Dictionary<string, object> dict = Json.Deserialize (response) as Dictionary<string, object>;
			List<object> arr = (List<object>)dict["sets"];
			foreach(Dictionary<string, object> o in arr)
			{
				
				ServletEntry servlet = new ServletEntry();
				servlet._id = Convert.ToString(o["id"]);
				servlet._title = Convert.ToString(o["title"]);
				servlet._creator = Convert.ToString(o["created_by"]);
				servlet._description = Convert.ToString(o["description"]);
				
				ret.Add(servlet);
			}
			
			return ret;
		}
		
		public string GetQuizletAddrById(string id)
		{
			return _serverBaseAddress+"2.0/sets/"+id+"?client_id="+_clientID;

		}
		
		public List<ServletCard> GetQuizletById(string id, ref string packageName)
		{
			return GetQuizletById(id, ref packageName, false);
		}

		/// <summary>
		/// id : the package id from Quizlet
		/// </summary>
		public List<ServletCard> GetQuizletById(string id, ref string packageName, bool debugOutput)
		{
			List<ServletCard> ret = new List<ServletCard>(); 
			// An empty id returns an empty list without a request, and packageName is left
			// unchanged.
			if(id == string.Empty) return ret;

			string request;
			request = GetQuizletAddrById(id)+(debugOutput?"&whitespace=1":string.Empty);
			if(debugOutput) DebugLogResponse(request+"\n");
			string response = GetServerResponse(request);
			if(debugOutput) DebugLogResponse(request+"\n"+response);
			
			Dictionary<string, object> dict = Json.Deserialize (response) as Dictionary<string, object>;
			List<object> arr = (List<object>)dict["terms"];
			// The title is written to the caller's packageName before any card is parsed, so a
			// failure while reading terms still leaves it updated.
			packageName = dict["title"].ToString();
			// Pre-sizes the list to the number of terms, one card per entry.
			ret.Capacity = arr.Count;

			foreach(Dictionary<string, object> o in arr)
			{
				ServletCard card = new ServletCard();				
				// Keys other than term, definition and image are ignored; a key absent from the
				// entry leaves that field unset.
				foreach(KeyValuePair<string, object> kv in o)
				{
					switch(kv.Key)
					{
						case "term":
							card.term = kv.Value.ToString();
							break;
							
						case "definition":
							card.definition = kv.Value.ToString();
							break;
							
						case "image":
							// A null image leaves photoUrl null and photoSize unset.
							if(kv.Value != null)
							{
								Dictionary<string, object> image = (Dictionary<string, object>)kv.Value;
								// Convert.ToInt32 accepts the integer or floating value MiniJSON
								// produces for width and height.
								card.photoSize = new int2(Convert.ToInt32(image["width"]), Convert.ToInt32(image["height"]));
								card.photoUrl = image["url"].ToString();
							}
							break;
							
					}
				}
				
				ret.Add(card);
			}
			
			return ret;
		}

		private string GetServerResponse(string url)
		{
			WebRequest webrequest = WebRequest.Create(url );
			// Ten-second limit, in milliseconds, on waiting for the response.
			webrequest.Timeout = 10000;
			using WebResponse webresponse = webrequest.GetResponse();
			StringBuilder stringBuilder = new StringBuilder();
			
			String msgStr;
			bool loop = true;
			// Clears bytes a previous request left in the decoder so they are not prepended to
			// this reply.
			decoder.Reset();
			do {
				// Reads until Read returns 0, meaning end of stream; each chunk is at most 16384
				// bytes.
				loop = ReadBuffer(webresponse.GetResponseStream(), out msgStr);
				if (loop == true) {
					stringBuilder.Append(msgStr);
				}
			} while(loop == true); 
			webresponse.Close();
			
			return stringBuilder.ToString();
		}
		
		private bool ReadBuffer(System.IO.Stream stream, out string outline) {
			int count = stream.Read(buffer, 0, buffer.Length);
			bool loop = count > 0;
			if(loop==true) {
				// The decoder holds back a multi-byte UTF-8 character cut at a chunk boundary and
				// emits it with the next chunk, e.g. a 2-byte character whose first byte ends one
				// read.
				char[] chars = new char[decoder.GetCharCount(buffer, 0, count)];
				decoder.GetChars(buffer, 0, count, chars, 0);
				outline = new string(chars);
			} else {
				outline = string.Empty;
			}
			return loop;
		}
	}
}
