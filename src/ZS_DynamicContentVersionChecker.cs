/*
 * Reads a list of blocked version prefixes, one per line, and compares each against the running
 * application version. On the first match it logs the locked version and starts a coroutine that
 * quits the application after a random delay of 600 to 1200 seconds.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZS_DynamicContentVersionChecker : ZS_DynamicContentComponent
{
	// Methods
	protected override void OnContentChanged ( string content )
	{
		base.OnContentChanged ( content );

		string [] blockedVersions = content.Split ( '\n' );
		string [] currentVersionParsed = Application.version.Split ( '.' );

		foreach ( var blockedVersion in blockedVersions ) {
			string [] blockedVersionParsed = blockedVersion.Split ( '.' );
			// Only the shorter number of dot-separated parts is compared, so a blocked line acts
			// as a prefix: "1.2" locks the current version "1.2.3", while "1.3" fails at the
			// second part.
			int minimun = Mathf.Min ( currentVersionParsed.Length, blockedVersionParsed.Length );

			bool isLocked = true;
			for ( int i = 0; i < minimun; ++i ) {
				if ( blockedVersionParsed [ i ] != currentVersionParsed [ i ] ) {
					isLocked = false;
					break;
				}
			}

			if ( isLocked ) {
				StartCoroutine ( Magic () );
				DebugWrapper.LogException ( $"The current version is locked {string.Join ( ".", currentVersionParsed )}" );
				// Stopping at the first match keeps a single quit coroutine from being started per
				// content change.
				break;
			}
		}
	}

	private IEnumerator Magic ()
	{
		yield return new WaitForSeconds ( RandWrapper.Random ( 600f, 1200f ) );

		DebugWrapper.LogException ( "Quitting due to magic" );
		ApplicationWrapper.Quit ();
	}

	// Properties
	protected override string TargetURL => "blocked-versions.txt";
}
