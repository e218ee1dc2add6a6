/*
 * Base for components that download a text file and react when its content changes. OnEnable
 * builds a WebClient and starts the first asynchronous download. DownloadComplete only stores the
 * new text and its hash, and the next Update applies it and calls OnContentChanged. Subclasses
 * supply TargetURL and override OnContentChanged.
 */
using System;
using System.Net;
using UnityEngine;

public abstract class ZS_DynamicContentComponent : ZS_MonoBehaviour
{
	// Methods
	protected void OnEnable ()
	{
		webClient = null;
		updateURL = null;

		if ( webClient == null ) {
			try {
				webClient = new WebClient ();
				webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler ( DownloadComplete );
				updateURL = new Uri ( "https://live-update.example/master/" + TargetURL );
				UpdateContent ();
			} catch ( Exception e ) {
				DebugWrapper.LogException ( "Failed to request " + TargetURL + " due to exception\n" + e.ToString () );
			}
		}
	}

	protected void Update ()
	{
		// Content is handed over here rather than in the download callback, so OnContentChanged
		// always runs from Update. Comparing hashes means a download with identical text does not
		// notify again.
		if ( currentHash != nextHash ) {
			currentHash = nextHash;
			currentContent = nextContent;

			OnContentChanged ( currentContent );
		}

		if ( recuringCheck ) {
			if ( nextUpdate >= Time.time ) {
				UpdateContent ();
			}
		}
	}

	private void UpdateContent ()
	{
		// The next check time is set before the request, even when no client or URL exists.
		nextUpdate = Time.time + kUpdateEverySeconds;

		if ( webClient != null && updateURL != null ) {
			webClient.DownloadStringAsync ( updateURL );
		}
	}

	private void DownloadComplete ( object sender, DownloadStringCompletedEventArgs e )
	{
		if ( e.Error != null ) {
			if ( e.Error is WebException ) {
				WebException _webException = e.Error as WebException;
				// Unreachable servers and errors without a response are dropped silently, and so
				// is a 404, so a missing file leaves the current content in place.
				if ( _webException.Status == WebExceptionStatus.ConnectFailure || _webException.Response == null ) {
					return;
				}

				HttpWebResponse _response = _webException.Response as HttpWebResponse;
				HttpStatusCode _code = _response.StatusCode;

				if ( _code == HttpStatusCode.NotFound ) {
					return;
				}

				// Other HTTP failures are logged with the status name, the numeric code and the
				// URI. Non-web errors are logged as they are.
				DebugWrapper.LogException ( $"Error({_response.StatusCode}:{( int ) _response.StatusCode}) for {_response.ResponseUri}" );

				return;
			}

			DebugWrapper.LogException ( e.Error );
		} else {
			int _hash = e.Result.GetHashCode ();
			if ( currentHash != _hash ) {
				nextHash = _hash;
				nextContent = e.Result;
			}
		}
	}

	protected virtual void OnContentChanged ( string content ) {}

	// Properties
	protected abstract string TargetURL { get; }

	// Fields
	private float kUpdateEverySeconds = 30;

	private WebClient webClient;
	private Uri updateURL;
	private int currentHash;
	private string currentContent;
	private int nextHash;
	private string nextContent;
	private float nextUpdate;

	private bool recuringCheck = false;
}
