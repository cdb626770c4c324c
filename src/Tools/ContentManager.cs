using System.Collections;
using System.Text;
using System.Collections.Generic;
using Common.QRDebug;

using Tools.Languages;
using Events;
using Adapter;

using UnityEngine;

namespace Tools {
	public class ContentManager : MonoBehaviour {
		
		public Gui.GuiServerMessage _serverMessage;
		
		// Coroutines
		private bool _contentAvailable = false;
		private IEnumerator _coroutineCheckContent = null;
		
		
		//
		// Check if the content is available.
		//
		public bool IsContentAvailable { get { return _contentAvailable; } }
		
		
		//
		// Startup
		//
		private void Awake() {
			_serverMessage.Hide();
		}


		//
		// Server message handling and update.
		//
		public void CheckContentAvailability( VoidVoidDelegate startGame = null ) {
			// Only the latest coroutine is remembered; an earlier one started here keeps running.
			_coroutineCheckContent = CheckContentAvailabilityCoroutine( startGame );
			this.StartCoroutine( _coroutineCheckContent );
		}
		
	    //
	    // Check for updates.
	    //
	    private IEnumerator UpdateContentCouroutine()
	    {
	        // check if an update is present
	        bool success = false;
	        bool update = false;

			// Download babel file
	        WWW serverData = new WWW(MasterAdapter.PackageServer.GetDownloadBabelAddress());
	        while( !serverData.isDone )
	        {
	            yield return new WaitForEndOfFrame();
	        }
			
			// isDone is always true here, so success depends only on the error string.
			success = (serverData.isDone && string.IsNullOrEmpty(serverData.error));
			HashSet<string> updateLanguageContent = null;
			
			if ( success ) {
				var babel = System.Text.Encoding.UTF8.GetString(serverData.bytes, 0, serverData.bytes.Length);					

				// Which of the languages changed and need an update?
				updateLanguageContent = LanguageSupport.IsUpdateNeeded(babel);

				// Do we need an update?
				update = updateLanguageContent == null || updateLanguageContent.Count > 0;
				if (update) {
					ScreenMessageQueue.LogMessage("Babel updating...");
					LanguageSupport.UpdateBabel(serverData.bytes);
					// We need to update at least one language
					if( updateLanguageContent == null ) {
						updateLanguageContent = new HashSet<string>();
					}
				}
			}
			
			// Leaderboard and content are checked only when the language file changed.
			if( update ) {

				// Load leaderboard
                serverData = new WWW(MasterAdapter.PackageServer.GetDownloadLeaderboardsAddress());
                while( !serverData.isDone ) {
					yield return new WaitForEndOfFrame();
                }

				// Success?
				success = (serverData.isDone && string.IsNullOrEmpty(serverData.error));
				if (success) {
					ScreenMessageQueue.LogMessage("Leaderboard updating...");
					var leaderboard = System.Text.Encoding.UTF8.GetString(serverData.bytes, 0, serverData.bytes.Length);					
                    if( MasterManager.Leaderboard.IsUpdateNeeded( leaderboard ) ) { 
				        MasterManager.Leaderboard.Update( serverData.bytes );
                    }
                }


				// Load content files (.pkg)
				var languageServerData = new Dictionary<string, byte[]>();
				// Each language downloads in turn; one failure is logged and the rest still go
				// ahead.
				foreach(var language in updateLanguageContent) {
					serverData = new WWW(MasterAdapter.PackageServer.GetDownloadContentsAddress(language));
					while (!serverData.isDone) {
						yield return new WaitForEndOfFrame();
					}

					// Success?
					if (serverData.isDone && string.IsNullOrEmpty(serverData.error)) {
						languageServerData.Add( language, serverData.bytes );
						ScreenMessageQueue.LogMessage("Content " + language + " updating...");
					} else {
						ScreenMessageQueue.LogMessage("Content " + language + " update failed!");
					}
				}

				// Do we got at least one content file?
				if (languageServerData.Count > 0) {
					ScreenMessageQueue.LogMessage("Content updates " + languageServerData.Count + ".");
					MasterManager.Packages.RemotePackagePool.Update(languageServerData);
				}
			}
	    }
		
		//
		// The even simpler available check.
		//
		private IEnumerator CheckContentAvailabilityCoroutine( VoidVoidDelegate startGame ) {
			// Just check once.
			if (!_contentAvailable)
			{
				// On new game, check connectivity 
				if( startGame != null ) {
					var serverData = new WWW(MasterAdapter.PackageServer.GetConnectivityAddress());
					while (!serverData.isDone) {
						yield return new WaitForEndOfFrame();
					}
					// No connectivity can lead to immediately presentation
					if (!serverData.isDone || !string.IsNullOrEmpty(serverData.error)) {
						ScreenMessageQueue.LogMessage("On new game: server not available!");
						_serverMessage.ShowConnection( false, 2f );
						yield break;
					}
				}
			
				// Download content if there is not content at all.
				var languageOK = LanguageSupport.LocalBabelExists();
				var leaderboardOK = MasterManager.Leaderboard.LocalLeaderboardExists();
				if( !languageOK || !leaderboardOK ) {
				    _serverMessage.ShowConnection(true, 2f);

					// Wait, give it a minimum time to start and show
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
					
					// When there is no untouchable content and no alternative we can only try again.
					if (!languageOK) {
						LanguageSupport.DownloadAndSaveRemoteBabel();
						ScreenMessageQueue.LogMessage("Check content availability: missing language");
						if (!LanguageSupport.CheckLanguageAvailability()) {
							// Present pause menu
							_serverMessage.ShowConnection(false, 2f);
						}
					}
					
					if (!leaderboardOK) {
						ScreenMessageQueue.LogMessage("Check content availability: missing leaderboard");
						// Try leaderboard
						if (!MasterManager.Leaderboard.CheckLeaderboardAvailability()) {
							// Present pause menu
    						_serverMessage.ShowConnection(false, 2f);
						}
					}
				}
				
				// Download content if it is not available for this language.
				var language = GamePrefs.GetString("Language", string.Empty);
				if( !MasterManager.Packages.RemotePackagePool.CheckContentAvailability(language) ) {
				    _serverMessage.ShowConnection(true, 2f);

					// Wait, give it a minimum time to start and show
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
				}

				// When we got changed to an non existing language (non anymore) or 
				// removed it somehow we need to fall back to the old known end.
				if( this.DownloadContentAndCheckAndSetAvaiability() ) {
					if(!MasterManager.Packages.RemotePackagePool.CheckContentAvailability(language)) {
						_serverMessage.ShowConnection(false, 6f);
					}
				}
				
			} else {
				// Get with the flow!
						
				var languageOK = LanguageSupport.LocalBabelExists();
				var leaderboardOK = MasterManager.Leaderboard.LocalLeaderboardExists();
				if( !languageOK || !leaderboardOK ) {
 				    _serverMessage.ShowConnection(true, 1f);				
                }
				
				// Not downloading content doesn't mean not available?
				if (!this.DownloadContentAndCheckAndSetAvaiability()) {
					_contentAvailable = false;
					
					// Try again if you get some
					if (_coroutineCheckContent != null) {
						_serverMessage.ShowConnection(true, 4f);
						
						// Stops the stored coroutine before starting the new one so only one check
						// stays tracked.
						this.StopCoroutine(_coroutineCheckContent);
						_coroutineCheckContent = null;
						this.StartCoroutine(CheckContentAvailabilityCoroutine( startGame ));
					}
				}

			}
			
			// On content we can start the game.
			if( this._contentAvailable ) {
				// Hide server message
				_serverMessage.Hide();

				if( startGame != null ) {
				    startGame();
                }
				else {
    				// If already running a game, start the update.
    				this.StartCoroutine( UpdateContentCouroutine() );
                }
			}
		}

		//
		// Download the remote content if not already there and check if all 
		// needed content is now available.
		//
		private bool DownloadContentAndCheckAndSetAvaiability() {
			// Check if primary language content available (all languages should be containing all content)
			LanguageSupport.CheckLanguageAvailability();

			// Needed language content is not there? Then try to download
			var language = GamePrefs.GetString("Language", string.Empty);
			// Failed download sets content unavailable and returns at once, skipping the local
			// file checks.
			if( !MasterManager.Packages.RemotePackagePool.CheckContentAvailability(language) ) {
				if ( !MasterManager.Packages.RemotePackagePool.DownloadAndSaveRemoteContent( language )) {
					_serverMessage.ShowConnection( false, 5f );
					
					_contentAvailable = false;
					return _contentAvailable;
					
				} else {
				    // Re-Reading the download packages.
				    MasterManager.Packages.RemotePackagePool.RefreshPackagesList();
				}
			}

			_serverMessage.Hide();
            
			// Do we have content at all?
			var babelOk = LanguageSupport.LocalBabelExists();
			var leaderboardOk = MasterManager.Leaderboard.LocalLeaderboardExists();				

			// We need both
			_contentAvailable = babelOk && leaderboardOk;

			// return the content available state.
			return _contentAvailable;
		}
		
		//
		// Another language is selected, check if content is available and do some actions on language change.
		//
		public bool CheckContentOnLanguageChange() {
			// Update supported language
			LanguageSupport.CheckLanguageAvailability();

			// Check if content is available for that language.
			var language = GamePrefs.GetString("Language", string.Empty);
			// Unlike the startup path, nothing is downloaded here; missing content just marks it
			// unavailable.
			if( !MasterManager.Packages.RemotePackagePool.CheckContentAvailability(language) ) {
				_contentAvailable = false;
				return _contentAvailable;
			}
			
			// Do we have any content at all?
			var babelOk = LanguageSupport.LocalBabelExists();
			var leaderboardOk = MasterManager.Leaderboard.LocalLeaderboardExists();				
			
			// We need both
			_contentAvailable = babelOk && leaderboardOk;
			
			// return the content available state.
			return _contentAvailable;
		}
	}
}
