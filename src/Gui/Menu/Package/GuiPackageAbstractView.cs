/*
 * Drives package selection for the menu views: a button press starts SelectPackageCR, which
 * decides whether the package must be downloaded from the remote pool, loaded from disk, or is
 * already in memory, and then chains the matching coroutines. Downloads go through WWW and must
 * pass a header check before the bytes are saved. Disk loading asks MasterManager.Quiz to parse
 * the package, then reads each audio clip and image file itself, optionally halving image
 * resolution. Subclasses supply the progress display, the loading and not-found messages, and the
 * callbacks held in _onLoadSuccess, _onDownloadSuccess and _onError. ResetView must run after the
 * two sprite links are set and before any selection, because LoadSuccess invokes _onLoadSuccess
 * without a null check.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Events;
using Gui;
using GameState;
using Core;
using Model.Quiz;
using MathExtension;

using Common;
using Gui.PlayerInfo.FinalResult;
using Gui.Quiz.Review;
using View;


namespace Gui.Menu.Package
{
    public abstract class GuiPackageAbstractView : AbstractUpdateView
    {
		/// <summary>
		/// Localization key shown when a download error text contains "resolve"; a subclass may
		/// replace it in Awake.
		/// </summary>
		protected string _resolveError = "ui.package.connectionfailed";
        protected enum LastError
        {
            NoConnection, DownloadFailed, DownloadNotFound, LoadNotFound, LoadDataCorrupt, LoadDiskFullOrNotAvailable, 
        }
        /// <summary>
        /// Seconds a not-found or error message stays up before the coroutine continues or _onError
        /// runs.
        /// </summary>
        protected const float _DurationToShowError = 2f;

        /// <summary>
        /// Subclasses assign these in Awake; ResetView and the show/hide helpers dereference both
        /// without null checks.
        /// </summary>
        protected UISprite _notFoundLink = null;
        protected UISprite _loadingLink = null;

        protected VoidVoidDelegate _onLoadSuccess   = null;
        protected VoidVoidDelegate _onDownloadSuccess = null;
        /// <summary>
        /// When true, LoadSuccess sends a "package" analytics event; ResetView turns it back on.
        /// </summary>
        protected bool _markLoadSuccessInAnalytics;
        protected LastError _lastError;
        /// <summary>
        /// Runs after the not-found sprite has been shown for _DurationToShowError seconds; when
        /// null, nothing extra happens.
        /// </summary>
        protected VoidVoidDelegate _onError = null;

        /// <summary>
        /// Restores the default callbacks: success goes to Game.Instance.OnPackageLoadSuccess, the
        /// download and error callbacks are cleared, and both sprites are hidden. Subclasses call
        /// this first and then replace the callbacks.
        /// </summary>
        public override void ResetView()
        {
            _onLoadSuccess = new VoidVoidDelegate(Game.Instance.OnPackageLoadSuccess);
            _onDownloadSuccess = null;
            _markLoadSuccessInAnalytics = true;
            _onError = null;
            NGUITools.SetActive(_notFoundLink.gameObject, false);
            NGUITools.SetActive(_loadingLink.gameObject, false);
        }
        /// <summary>
        /// Button handler that reads the GuiPackageButton from the NGUI button whose event is
        /// currently firing; if that button has none, SelectPackage(null) does nothing.
        /// </summary>
        public virtual void SelectPackage()
        {
            GuiPackageButton packageButton = UIButton.current.GetComponent<GuiPackageButton>();
            SelectPackage(packageButton);
        }

        protected void SelectPackage(GuiPackageButton packageButton)
        {
            if (packageButton != null)
            {
                // Stores the selection in the static _last so other views can read the package id.
                GuiPackageButton._last = packageButton;
                StartCoroutine(SelectPackageCR(packageButton));
            }
        }

        /// <summary>
        /// Chooses one of three paths. A valid remote package that is not in memory and has no
        /// local file is downloaded and then loaded. A package already in memory goes straight to
        /// LoadSuccess, even when the remote pool reports new content. A package that is not in
        /// memory, and is either not a valid remote package or already local and current, gets a
        /// disk load only.
        /// </summary>
        protected IEnumerator SelectPackageCR(GuiPackageButton packageButton)
        {
            ShowLoading(true);
    
            // Two frame ends pass so the loading sprite activated just above is drawn before the
            // checks and coroutines below.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            string packageID = packageButton._packageId;
			bool loadPackage = !MasterManager.Quiz.IsPackageLoaded(packageID); // is the package in memory?
			bool download = false;

			// Only packages the remote pool accepts can need a download; all others are loaded
			// from disk only.
			if (QuizRemotePackagePool.IsValidPackage(packageID))
			{
                bool notExistsLocally = !QuizPackageManager.CheckFileExistsLocally(packageID);
                download = notExistsLocally || MasterManager.Packages.RemotePackagePool.CheckNewContent(packageID);
			}

			if (loadPackage && download) // we need to download and load
			{
				yield return StartCoroutine(PackageDownloadAndLoadCoroutine(packageButton, download));
			}      
			else if (loadPackage)// need to load
			{
				yield return StartCoroutine(PackageLoadCoroutine(packageButton, download));
			}      
			else  // file exists load
			{
				LoadSuccess(packageButton._packageId);
			}

            yield return null;
        }

        /// <summary>
        /// Refreshes a package on disk without loading it. A download starts only when the remote
        /// pool reports new content; a missing local file alone does not trigger one. The coroutine
        /// is started but not awaited.
        /// </summary>
        protected void SelectLoadPackage(GuiPackageButton packageButton)
        {
            if (packageButton != null)
            {
                GuiPackageButton._last = packageButton;
                string package = packageButton._packageId;
                
                bool download = false;
                if (QuizRemotePackagePool.IsValidPackage(package))
                {
                    download = MasterManager.Packages.RemotePackagePool.CheckNewContent(package);
                }
                
                if (download)
            	{
					ShowLoading(true);
					StartCoroutine(PackageDownloadCoroutine(packageButton, download));
				}
            }
        }



        public void ShowNotFoundDisableButton(GuiPackageButton packageButton)
        {
            // The button is disabled before the message is shown, and it stays disabled unless a
            // callback such as _onError re-enables it.
            packageButton.IsEnabled(false);
            ShowNotFound();
        }

        /// <summary>
        /// The base versions of this method and ShowLoading(string) throw. Both are called by the
        /// download and disk-load coroutines, so any subclass that runs those coroutines must
        /// override both.
        /// </summary>
        protected virtual void ShowNotFoundMessageDisableButton(GuiPackageButton packageButton, string message)
        {
            throw (new System.Exception("not implemented"));
        }

        protected virtual void ShowLoading(string message)
        {
            throw (new System.Exception("not implemented"));
        }

        /// <summary>
        /// Does nothing by default; subclasses map the 0..1 value onto their own progress display.
        /// </summary>
        protected virtual void SetProgress(float value)
        {
        }

        

        /// <summary>
        /// Hides the loading sprite and starts the timed not-found sequence without waiting for it;
        /// the calling coroutine keeps its own timing.
        /// </summary>
        public void ShowNotFound()
        {
            NGUITools.SetActive(_loadingLink.gameObject, false);
            StartCoroutine(ShowPackageNotFound());
        }

        public void ShowLoading(bool show)
        {
            NGUITools.SetActive(_loadingLink.gameObject, show);
        }

        /// <summary>
        /// Shows the not-found sprite for _DurationToShowError seconds, hides it, then runs
        /// _onError if one is set.
        /// </summary>
        private IEnumerator ShowPackageNotFound()
        {
            NGUITools.SetActive(_notFoundLink.gameObject, true);
            yield return new WaitForSeconds(_DurationToShowError);
            NGUITools.SetActive(_notFoundLink.gameObject, false);
            if (_onError != null)
            {
                _onError();
            }
            yield return null;
        }

        /// <summary>
        /// Final step of every successful path: re-enables escape, runs _onLoadSuccess, and then,
        /// if enabled, logs an analytics event whose name segment is the package id with each ':'
        /// replaced by ']'.
        /// </summary>
        private void LoadSuccess(string packageID)
        {
            // enable escape again
            AbstractGameState.EnableEscape = true;
            _onLoadSuccess();
            if (_markLoadSuccessInAnalytics)
            {
                string key = "package";
                Dictionary<string, object> segments = new Dictionary<string, object>();
                segments.Add("name", packageID.Replace(':', ']'));
                Common.Analytics.CustomEvent(key, segments);
            }
        }











	//*** COROUTINES

		protected IEnumerator PackageDownloadCoroutine(GuiPackageButton packageButton, bool forceDownload)
		{
			// Escape stays disabled for the whole download and is re-enabled only when the inner
			// coroutine returns.
			AbstractGameState.EnableEscape = false;
			yield return StartCoroutine(PackageDownloadFromServerCR(packageButton, forceDownload, 1f));
			AbstractGameState.EnableEscape = true;
		}

		protected IEnumerator PackageLoadCoroutine(GuiPackageButton packageButton, bool forceDownload)
		{
			AbstractGameState.EnableEscape = false;
			yield return StartCoroutine(PackageLoadFromDiskCR(packageButton, forceDownload, 1f));
			AbstractGameState.EnableEscape = true;
		}

		/// <summary>
		/// When a download happens, the progress bar is split in half: the download reports 0 to
		/// 0.5 and the disk load covers the rest. Without a download, the load uses the full range.
		/// The disk load runs even if the download failed, because the download coroutine ends
		/// without reporting failure.
		/// </summary>
		protected IEnumerator PackageDownloadAndLoadCoroutine(GuiPackageButton packageButton, bool forceDownload)
		{
			float progressScale = 1f;
			AbstractGameState.EnableEscape = false;
			
            if (QuizRemotePackagePool.IsValidPackage(packageButton._packageId))
			{
                if (forceDownload || !QuizPackageManager.CheckFileExistsLocally(packageButton._packageId))
                {
                    progressScale = 0.5f;
                    yield return StartCoroutine(PackageDownloadFromServerCR(packageButton, forceDownload, progressScale));
                }
			}

			yield return StartCoroutine(PackageLoadFromDiskCR(packageButton, forceDownload, progressScale));
			AbstractGameState.EnableEscape = true;
		}
	//for clarity break up into two parts, subclasses may need the progress coroutine, good to have helper function
		private IEnumerator PackageDownloadFromServerCR(GuiPackageButton packageButton, bool forceDownload, float progressScale)
		{
            // Does nothing unless the package is a valid remote one that is either forced or
            // missing locally. Otherwise it fetches from the address the remote pool gives,
            // validates and saves the bytes, and on any failure shows a localized message for
            // _DurationToShowError seconds before ending.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
			if (QuizRemotePackagePool.IsValidPackage(packageButton._packageId))
			{
                if (forceDownload || !QuizPackageManager.CheckFileExistsLocally(packageButton._packageId))
                {
                    ShowLoading(Localization.Get("ui.package.download"));
					MasterManager.Quiz.ClearLoadedIdentifier();	//new name, to prevent confusing
					
            		yield return new WaitForEndOfFrame();
            		yield return new WaitForEndOfFrame();
		
					string serverPackageID = packageButton._packageId; //use ordinary package string, local and remote have the same format
					string serverAddress = MasterManager.Packages.RemotePackagePool.GetDownloadPackageAddress(serverPackageID);
					WWW serverData = new WWW(serverAddress);
					
					while (!serverData.isDone)
					{
						// Progress example: with progressScale 0.5 and a WWW progress of 0.6, the
						// display receives 0.3.
						SetProgress(progressScale * serverData.progress);
						yield return new WaitForEndOfFrame();
					}
				//server has an issue to return an empty 200 response instead of 404
				//some internet providers return html with error message + 200 e.g. T-Mobile US
                    
					bool success = serverData.isDone && string.IsNullOrEmpty(serverData.error);
                    bool notfound404 = false;
                    
					if (success)
					{
						// A transfer without an error still counts as failed unless its bytes pass
						// the package loader's header check, and such a failure is then classed as
						// not found.
						success = QuizPackageLoaderV1.CheckByteArray(serverData.bytes);
						if (!success)
						{
							// The first two 4-byte words are read only so they can be logged in
							// hex.
							int header0 = MathTools.ConvertByteArrayToInt(serverData.bytes, 0, 4);
							int header1 = MathTools.ConvertByteArrayToInt(serverData.bytes, 4, 4);
							
							Common.QRDebug.ScreenMessageQueue.LogMessage("Package header corrupt: " + NGUIMath.DecimalToHex32(header0) + NGUIMath.DecimalToHex32(header1));
						}
						else
						{
							Common.QRDebug.ScreenMessageQueue.LogMessage("Package header check passed!");
						}
                
						if(!success)
						{
                        	notfound404 = true;
						}
					}
					else{//attention: not yet triggered, unity www is not giving us detailed information
                        notfound404 = serverData.error.Contains("404") || serverData.error.Contains("Not Found");
                    }
					
                    Common.QRDebug.ScreenMessageQueue.LogMessage("server response:\n"+
                                            "  success " + (success) + " notfound " + (notfound404) +"\n"+
                                            "  done " + (serverData.isDone) + "\n"+
                                            "  bytes " + ((success) ? serverData.bytes.Length.ToString():"/") +"\n"+
                                            "  error '" + (String.IsNullOrEmpty(serverData.error)? String.Empty : serverData.error) +"'");
					
					bool save = false;
					if (success)
					{
						// _onDownloadSuccess runs only when the save also succeeds.
						save = MasterManager.Packages.RemotePackagePool.SaveWWWPackage(serverPackageID, serverData);
						if (save && _onDownloadSuccess != null)
						{
							_onDownloadSuccess();
						}
					}
					
					// Message choice: a header failure, or an error text containing 404 or "Not
					// Found", gives the not-found key. An error text containing "resolve" gives
					// _resolveError, any other transfer error gives the generic download-error
					// key, and a failed save gives the disk-problem key.
					if(!success || !save)
					{
						if(!success)//also fails for no internet connection
						{
							Common.QRDebug.ScreenMessageQueue.LogMessage("Downloading package failed: <"+serverPackageID+">");
							
							if (notfound404)//e.g. book not existing
							{
                                ShowNotFoundMessageDisableButton(packageButton, Localization.Get("ui.package.downloadnotfound"));
								yield return new WaitForSeconds(_DurationToShowError);
							}
							else if (serverData.error.Contains("resolve"))
							{
                                ShowNotFoundMessageDisableButton(packageButton, Localization.Get(_resolveError));
								yield return new WaitForSeconds(_DurationToShowError);
							}
                            else//some other error
                            {
                                ShowNotFoundMessageDisableButton(packageButton, Localization.Get("ui.package.downloaderror"));
                                yield return new WaitForSeconds(_DurationToShowError);
                            }
                            
						}
						else{
							Common.QRDebug.ScreenMessageQueue.LogMessage("Saving package failed: <"+serverPackageID+">");
							
                            ShowNotFoundMessageDisableButton(packageButton, Localization.Get("ui.package.diskproblem"));
							yield return new WaitForSeconds(_DurationToShowError);
						}
						
						yield return new WaitForEndOfFrame();
						yield return new WaitForEndOfFrame();
						
						// Both branches simply end the coroutine, so nothing reports the failure
						// to the caller, and PackageDownloadAndLoadCoroutine goes on to the disk
						// load.
						if (forceDownload && (QuizPackageManager.CheckFileExistsLocally(packageButton._packageId)))
						{
							yield break;
						}
						
						Common.QRDebug.ScreenMessageQueue.LogMessage("Package download error ");
						yield break;
					}
				}
			}
		}
		
    /// <summary>
    /// Loads the package into MasterManager.Quiz, then fills its AudioClips and Images lists from
    /// the file paths the loader collected, reporting progress from 1 - progressScale upward.
    /// FinalizePackageLoading and LoadSuccess run only after every clip and image has been read; a
    /// parser failure ends the coroutine early after showing a localized message.
    /// </summary>
    private IEnumerator PackageLoadFromDiskCR(GuiPackageButton packageButton, bool forceDownload, float progressScale)
    {
		SetProgress(1f-progressScale);
        ShowLoading(Localization.Get("ui.package.load"));

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        /// check if the requested package ID is already loaded and finish instantly
        if (MasterManager.Quiz.IsPackageLoaded(packageButton._packageId))
        {
            LoadSuccess(packageButton._packageId);
            yield break;
        }

        /// load the package
        MasterManager.Quiz.LoadNewPackage(packageButton._packageId);
        // Polled once per frame until the quiz manager reports that the parse has finished.
        while (!MasterManager.Quiz.LoadPackageFinished())
        {
            yield return null;
        }

        /// check if loading was successfull
        if (!MasterManager.Quiz.DidSucceed)
        {
            //local package evil
            if (MasterManager.Quiz.GetException.Message.Contains("PackageException"))
            {
				// Exception messages are matched by substring. A PackageException message that
				// contains "corrupt" gets the corrupt-data key, any other PackageException gets
				// the insufficient-data key, and for valid remote packages ClearVIDFile is then
				// called with the package id.
				bool corrupt = MasterManager.Quiz.GetException.Message.Contains("corrupt");
				string message = Localization.Get(corrupt ? "ui.package.datacorrupt" : "ui.package.datainsufficient");

                ShowNotFoundMessageDisableButton(packageButton, message);
                yield return new WaitForSeconds(_DurationToShowError);
                
                if (QuizRemotePackagePool.IsValidPackage(packageButton._packageId))
                {
                    MasterManager.Packages.RemotePackagePool.ClearVIDFile(packageButton._packageId);
                }
                
            }
            // missing package
            else
            {
                string message = Localization.Get("ui.package.diskproblem");
                // For any other exception, a message containing "find" gets the not-found key;
                // everything else is reported as a disk problem.
                if (MasterManager.Quiz.GetException.Message.Contains("find"))
                {
                    message = Localization.Get("ui.package.notfound");
                }

                ShowNotFoundMessageDisableButton(packageButton, message);
                yield return new WaitForSeconds(_DurationToShowError);
            }
            yield break;
        }
        
        Model.Quiz.QuizPackage _package = MasterManager.Quiz.CurrentPackage;
        //full local paths
        List<string> _audioClips = QuizPackageManager.Loader.AudioClips;    
        List<string> _images = QuizPackageManager.Loader.Images;
        string _tempPath = QuizPackageManager.Loader.AdPath;
        string _tempImgPath = QuizPackageManager.Loader.ImgPath;

		// Progress example with progressScale 0.5, four clips and some images: progOffset and
		// progScale are both 0.5. After the second clip the bar reads 0.5 + 0.5 * (0.5 * 2 / 4) =
		// 0.625, after all clips it reads 0.75, and after the last image 0.5 + 0.5 * (0.5 + 0.5) =
		// 1. Without images the clips fill the whole range; without clips the images do.
		float progOffset = (_audioClips.Count > 0) ? 0.5f : 0f; //when there are images, we need half the progress steps for the images
		float progScale = (_images.Count > 0) ? 0.5f : 1f;

		if(_audioClips.Count == 0 && _images.Count == 0)
		{
			SetProgress(1f);
		}

        // One entry is added per loader path, with null for an empty name, so positions in
        // _package.AudioClips match the loader's list.
        _package.AudioClips.Capacity = _audioClips.Count;
        for (int i = 0; i < _audioClips.Count; ++i)
        {
            if (string.IsNullOrEmpty(_audioClips[i]))
            {
                _package.AudioClips.Add(null);
            }
            else
            {
                string ext = Path.GetExtension(_audioClips[i]);
				//we cant use the API version, because it does not support full path
                string filepath = Path.Combine(_tempPath, _audioClips[i]);
                WWW www = new WWW("file:///" + filepath);
                // Waits until the file is read, so GetAudioClip gets the loaded data.
                while (!www.isDone)
                {
                    yield return null;
                }
                // Only an extension exactly equal to ".mp3" is decoded as MPEG; anything else,
                // including ".MP3", is decoded as Ogg Vorbis.
                AudioType audiotype = ((ext == ".mp3") ? AudioType.MPEG : AudioType.OGGVORBIS);
                AudioClip audioclip = www.GetAudioClip(false, false, audiotype);
                
                _package.AudioClips.Add(audioclip);
                yield return null;
            }
            SetProgress( 1f-progressScale +progressScale*(progScale * (i + 1) / _audioClips.Count));
        }

        int imageCount = _images.Count;
        // TextureResize preference: a negative value skips image loading entirely, so
        // _package.Images stays empty. Zero keeps full size, and a positive value is the number of
        // halving passes passed to ResizeTexture.
        int resize = GamePrefs.GetInt("TextureResize", 0);
        if (resize < 0)
        {
            progScale = 1.0f;
            imageCount = 0;
        }

        int texMemoryUsage = 0, texRedMemoryUsage = 0;    //for logging
        _package.Images.Capacity = imageCount;
        for (int i = 0; i < imageCount; ++i)
        {
            if (string.IsNullOrEmpty(_images[i]))
            {
                _package.Images.Add(null);
                UnityEngine.Debug.LogWarning("image was null (image #"+i +"/" + _images.Count +")");
            }
            else
            {
                string filepath = Path.Combine(_tempImgPath, _images[i]);


                // The 1x1 RGB24 texture is a placeholder; LoadImage below replaces its size with
                // that of the decoded file.
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false, false);

                texture.anisoLevel = 2;
                texture.filterMode = FilterMode.Bilinear;
                texture.wrapMode = TextureWrapMode.Clamp;
				//low memory impact
				using (BinaryReader reader = new BinaryReader(File.Open(filepath, FileMode.Open)))
				{
					texture.LoadImage(reader.ReadBytes((int)reader.BaseStream.Length));
					reader.Close();
                    // The estimate assumes 4 bytes per pixel: a 1024x1024 image adds 4,194,304
                    // bytes, which is logged as 4.00.
                    texMemoryUsage += texture.width * texture.height * 4;
				}

				// After each resize, unused assets are unloaded and a collection runs, so the
				// replaced full-size texture is released before the next file is read.
				if (resize > 0)	//we don't want to reduce the light texture
				{
					//resize texture
                    ResizeTexture(ref texture, resize);
					//clear memory
					Resources.UnloadUnusedAssets();
					GC.Collect();
					yield return new WaitForEndOfFrame();
					
                    texRedMemoryUsage += texture.width * texture.height * 4;    //memory usage = resized
				}
				
				_package.Images.Add(texture);
				yield return null;
			}
			SetProgress( 1f-progressScale +progressScale * (progOffset+(1f-progOffset)*(i + 1) / _images.Count));
		}

        if (imageCount > 0)
        {
            string usage = String.Format("{0:0.00}", (double)texMemoryUsage / (1024.0 * 1024.0));
            string redusage = String.Format("{0:0.00}", (double)texRedMemoryUsage / (1024.0 * 1024.0));

            Common.QRDebug.ScreenMessageQueue.LogMessage("Texture est. GPU memory usage: orignial " + usage + " reduced " + redusage);
        }

		// Finalizing can still fail. In that case the exception is logged and the button is
		// disabled with the plain not-found display.
		MasterManager.Quiz.FinalizePackageLoading();
		
		if (MasterManager.Quiz.DidSucceed)
		{
            LoadSuccess(packageButton._packageId);
		}
		else
		{
			Exception e = MasterManager.Quiz.GetException;

			Common.QRDebug.ScreenMessageQueue.LogMessage("LoadPackage failed:\n" + e.Message + "\n" + e.StackTrace);
			// missing files? -> will be displayed and removed when loading the next time
			ShowNotFoundDisableButton(packageButton);
		}

		yield return null;
    }

        //resize texture texture pixel by pixel
        protected void ResizeTexture (ref Texture2D texture, int resize)
        {
            // Halves the texture up to resize times via ResizeTextureSub and replaces it with a
            // new ARGB32 texture of the reduced size; the caller's reference is updated through
            // ref.
            Color32[] old = texture.GetPixels32();
            int w = texture.width, h = texture.height;

            // w and h come back holding the reduced dimensions.
            old = ResizeTextureSub(old, ref w, ref h, resize);

            // The old texture is destroyed at once so two full-size copies are not alive together;
            // the ref parameter hands the new texture back to the caller, with alpha and the old
            // texture's wrap, filter and aniso settings.
            TextureWrapMode wrapMode = texture.wrapMode;
            FilterMode filterMode = texture.filterMode;
            int anisoLevel = texture.anisoLevel;
            DestroyImmediate(texture);
            
            texture = new Texture2D(w, h, TextureFormat.ARGB32, false);
            texture.wrapMode = wrapMode;
            texture.filterMode = filterMode;
            texture.anisoLevel = anisoLevel;
            texture.SetPixels32(old);
            texture.Apply();
        }
        
        /// <summary>
        /// Downsamples in place by averaging each 2x2 block, one pass per remaining resize step,
        /// and stops early once either side is below 60. Every pass keeps the original row stride
        /// oldWidth, writing row j at j * oldWidth, so later passes and the final copy read the
        /// same layout. Example: 256x200 with resize 2 becomes 128x100, then 64x50; 100x100 with
        /// resize 3 stops after one pass at 50x50. For odd sizes, the last column or row is
        /// dropped.
        /// </summary>
        protected Color32[] ResizeTextureSub(Color32[] colors, ref int width, ref int height, int resize)
        {
            int oldWidth = width;
            int y = 0;

            while (resize > 0 && width >= 60 && height >= 60) 	//leave at least 60 pixel for uv gaps
            {
                --resize;
                width = width >> 1;
                height = height >> 1;

                for (int j = 0; j < height; j++)
                {
                    // Reads source rows 2j and 2j+1; writes land at j * oldWidth + i, which is
                    // never ahead of positions still to be read.
                    y = (j << 1) * oldWidth;
                    int j2 = j * oldWidth;

                    for (int i = 0; i < width; i++)
                    {
                        int i2 = i << 1, i3 = i2 + oldWidth;

                        Color32 c00 = colors[y + i2];
                        Color32 c01 = colors[y + i2 + 1];
                        Color32 c10 = colors[y + i3];
                        Color32 c11 = colors[y + i3 + 1];

                        // Channels are summed as ints before the shift, so four values of 255 give
                        // 1020 >> 2 = 255 without byte overflow.
                        c00.r = (byte)((c00.r + c01.r + c10.r + c11.r) >> 2);
                        c00.g = (byte)((c00.g + c01.g + c10.g + c11.g) >> 2);
                        c00.b = (byte)((c00.b + c01.b + c10.b + c11.b) >> 2);
                        c00.a = (byte)((c00.a + c01.a + c10.a + c11.a) >> 2);

                        colors[j2 + i] = c00;
                    }
                }
            }

            // Copies the top-left width x height block out of the oldWidth-strided buffer into a
            // dense array; if no pass ran, this is a same-size copy.
            Color32[] nc = new Color32[width * height];
            int m = 0;
            for (int j = 0; j < height; j++)
            {
                y = j * oldWidth;
                for (int i = 0; i < width; i++)
                {
                    nc[m] = colors[y + i];
                    ++m;
                }
            }

            return nc;
        }
        
	}
}
