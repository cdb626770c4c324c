using System;
using System.Linq;
using System.Net;
using Tools.IO;
using MathExtension;
using System.IO;
using UnityEngine;
using System.Threading;

namespace Adapter.Server
{
    public class PackageServerAdapter
    {
        /// <summary>
        /// Read once when the class is first used; each address below appends a relative path, so
        /// the base must end with a slash.
        /// </summary>
        private static readonly string _serverBaseAddress = Environment.GetEnvironmentVariable("PACKAGE_SERVER") ?? @"http://dalroren.example/packages/api/1.0/babel/";

        public PackageServerAdapter() { }

        /// <summary>
        /// Fills the buffer from its start and stores the count read in length; a zero-byte read
        /// marks end of stream and ends the copy loops.
        /// </summary>
        public static bool ReadBufferBytes(Stream stream, ref byte[] buffer, ref int length)
        {
            length = stream.Read(buffer, 0, buffer.Length);
            
            return length > 0;
        }

        #region address

        public string GetDownloadPackageAddress(string packageID)
        {
            return _serverBaseAddress + "packages/" + packageID;
        }
        public string GetDownloadLeaderboardsAddress()
        {
            return _serverBaseAddress + "leaderboard/leaderboard";
        }

        public string GetDownloadContentsAddress(string language)
        {
            return _serverBaseAddress + "content/content-" + language;
        }
        public string GetDownloadBabelAddress()
        {
            return _serverBaseAddress + "babel";
        }
        public string GetConnectivityAddress()
        {
            return _serverBaseAddress + "reachout";
        }

        #endregion
        #region save content to device

        /// <summary>
        /// Returns true on success; any write exception is logged and turned into false rather than
        /// rethrown.
        /// </summary>
        public bool SaveWWWContent(string filename, WWW data)
        {
            try
            {
                FileExtension.WriteAllBytes(filename, data.bytes);
                Common.QRDebug.ScreenMessageQueue.LogMessage("save www content <" + filename + ">.");
                return true;
            }
            catch (System.Exception e)
            {
                Common.QRDebug.ScreenMessageQueue.LogMessage("faild to save www content <" + filename + ">.\n" + e.Message);
            }
            return false;
        }

		#endregion

		/// <summary>
		/// f chooses the output: 0 writes the raw response, any other value is passed on to the
		/// encoder.
		/// </summary>
		public void DownloadAndSaveServerContent (string filename, string address, int f)
		{
			WebRequest wreq = WebRequest.Create (address);

			// The timeout is in milliseconds, so this is 2 seconds. Network, read and write errors
			// reach the caller.
			wreq.Timeout = 2000;

			wreq.AuthenticationLevel = System.Net.Security.AuthenticationLevel.MutualAuthRequired;

			using WebResponse wres = wreq.GetResponse ();
			int length = 0;
			byte[] buffer = new byte[32768];

			if (f == 0) {
				using (BigEndianWriter writer = new BigEndianWriter (File.Open (filename, FileMode.Create))) {
					try {
						// read from server and write to file
						while (ReadBufferBytes(wres.GetResponseStream(), ref buffer, ref length)) {
							writer.Write (buffer, 0, length);
						}
					} catch (System.Exception) {
						// a truncated file must not pass for the content
						writer.Close ();
						File.Delete (filename);
						throw;
					}
				}
			} else {
				// save the encoded file

				using (MemoryStream ms = new MemoryStream (32768)) {
					try {
						// read from server into memory
						while (ReadBufferBytes(wres.GetResponseStream(), ref buffer, ref length)) {
							ms.Write (buffer, 0, length);
						}

						// A new RandomExt, the buffered response, the target filename and f all go
						// to EncodeText.
						RandomExt rand = new RandomExt ();
						DecoderEncoder.EncodeText (ms, filename, rand, f);
						ms.Close ();

					}
					catch (System.Exception)
					{
						throw;
					}
				}
			}
		}

    }
}
