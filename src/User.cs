/*
 * Supplies one user id per device. An id saved in PlayerPrefs under UserId is reused. Otherwise a
 * Parse query for DevelopmentVersion records matching this bundle id and version decides the id:
 * "Test" on any match, or a new GUID when nothing matches or the query fails. A generated id stays
 * unsaved until SaveIdIfNeeded writes it.
 */
using System;
using Parse;
using System.Threading.Tasks;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class User
{
	private User( string id )
	{
		// Must be assigned before fetchUserId, which hands this delegate to ContinueWith.
		versionsInDevelopmentReceivedEventHandler += onVersionsInDevelopmentReceived;
		
		this.id = id;
		// Only the query handler sets this to false, so an id loaded from PlayerPrefs is never
		// written back.
		idSaved = true;
		fetchUserId();
	}
	
	private string id;
	private bool idSaved;
	
	private static User currentUser = null;

	public static User Generate()
	{
		if( currentUser == null )
		{
			currentUser = new User( string.Empty );
		}
		return currentUser;
	}
	
	public string Id { get { return id; } }
	
	public void SaveIdIfNeeded()
	{
		if( !idSaved )
		{
			PlayerPrefs.SetString( "UserId", id );
			PlayerPrefs.Save();
		}
	}
	
	private void fetchUserId()
	{
		string savedId = PlayerPrefs.GetString( "UserId", string.Empty );
		if( string.IsNullOrEmpty( savedId ) )
		{
			generateUserId();
		}
		else
		{
			// Set only when loaded: with nothing saved, Id stays empty until the query's handler,
			// which may already have run, sets it.
			id = savedId;
		}
	}
	
	private void generateUserId()
	{
		string versionFieldName = "androidversion";
		ParseQuery<ParseObject> versionsInDevelopmentQuery = ParseObject.GetQuery( "DevelopmentVersion" )
																	.WhereEqualTo( "bundleid", AppEventHandler.bundleId )
																	.WhereEqualTo( versionFieldName, AppEventHandler.bundleVersion );
        Debug.Log("Analytics");

        versionsInDevelopmentQuery.FindAsync().ContinueWith( versionsInDevelopmentReceivedEventHandler );
	}
	
	private System.Action< Task< IEnumerable< ParseObject > > > versionsInDevelopmentReceivedEventHandler;
	
	private void onVersionsInDevelopmentReceived( Task< IEnumerable< ParseObject > > completedQuery )
	{
		IEnumerable< ParseObject > versionsInDevelopment = null;
		try
		{
			// Result rethrows a failed query's error inside an AggregateException. Catching it
			// here sends a failed query down the GUID path.
			versionsInDevelopment = completedQuery.Result;
		}
		catch( Exception )
		{
			versionsInDevelopment = null;
		}
		
		id = ( versionsInDevelopment != null && currentVersionIsOnDevelopment( versionsInDevelopment ) ) 
									? "Test" : System.Guid.NewGuid().ToString();

        Debug.Log("Id de user: " + id);

        idSaved = false;

        Debug.Log("Analytics: " + id);
    }


	
	private bool currentVersionIsOnDevelopment( IEnumerable< ParseObject > versionsInDevelopment )
	{
		foreach( ParseObject versionInDevelopment in versionsInDevelopment )
		{
			// Returns true on the first element, so any non-empty result counts as a match.
			return true;
		}
		return false;
	}
}
