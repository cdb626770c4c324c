/*
 * Fetches fixed backend URLs and writes each reply to the Unity log. LogServerResponse reads the
 * stream in chunks through ReadBuffer, which uses the instance's shared buffer and UTF-8 decoder.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net;

namespace Adapter.Server
{
	public class ServerAdapter
	{
		private byte[] buffer = new byte[16384];
		private Decoder decoder = Encoding.UTF8.GetDecoder();
		
		public ServerAdapter ()
		{
		}
		
		public void GetServerInfo()
		{
			// Each call blocks until its reply is fully read; no timeout is set here, so the
			// request's default applies.
			LogServerResponse("http://backend.example/api/v1?_wadl");
			LogServerResponse("http://backend.example/api/v1/users/jane.doe@mail.example/");
			
		}
		
		protected void LogServerResponse(string url)
		{
			WebRequest webrequest = WebRequest.Create(url);
			using WebResponse webresponse = webrequest.GetResponse();
			StringBuilder stringBuilder = new StringBuilder();
			// The request URL heads the logged text, followed by the body.
			stringBuilder.Append("get request: "+url+"\n");
			
			String msgStr;
			bool loop = true;
			// Discards decoder state left by an earlier call.
			decoder.Reset();
			do {
				loop = ReadBuffer(webresponse.GetResponseStream(), out msgStr);
				if (loop == true) {
					stringBuilder.Append(msgStr);
				}
			} while(loop == true); 
			webresponse.Close();
			
			Debug.Log(stringBuilder.ToString());
		}
		
		private bool ReadBuffer(System.IO.Stream stream, out string outline) {
			int count = stream.Read(buffer, 0, buffer.Length);
			bool loop = count > 0;
			if(loop==true) {
				// Decodes as UTF-8; a character split between two reads is kept for the next one.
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
