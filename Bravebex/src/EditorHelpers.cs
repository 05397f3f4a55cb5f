/*
 * Builds platform-dependent path pieces: a directory separator, a data directory and a suffix per
 * build target. When isEditor is true, the platform checks are skipped and the results are '/',
 * buildTargetPathPrefix and Unity's persistent path.
 */
using System;
using System.IO;
using UnityEngine;

public static class EditorHelpers {
	public static string buildTargetPathPrefix = "";
	public static bool editorMode = true;
	public static char DirectorySeparatorChar{
		get{
			// Outside the editor flag, the system separator is used except on Windows player,
			// macOS player and Windows editor, which get '/'.
			return (!isEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.WindowsEditor) ? Path.DirectorySeparatorChar:'/';
		}
	}
	public static string persistentDataPath{
		get{
			if(!isEditor && Application.platform == RuntimePlatform.WindowsPlayer)
			{
				// Drops the last segment of dataPath, so "C:/Game/Game_Data" becomes
				// "C:/Game/rawData".
				return Application.dataPath.Substring(0,Application.dataPath.LastIndexOf('/'))+"/rawData";
			}
			else 
			{
				return Application.persistentDataPath;
			}
		}
	}
	public static bool isEditor = true;
	public static string GetBuildTargetPathPrefix(){
		if(isEditor)
			return buildTargetPathPrefix;
		// Any platform not matched below keeps this default.
		string path = "_iPhone";
		if(Application.platform == RuntimePlatform.Android)
			path = "_android";
		else if(Application.platform == RuntimePlatform.WindowsPlayer)
			path = "_win";
		else if(Application.platform == RuntimePlatform.OSXPlayer)
			path = "_osx";
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
			path = "_iPhone";
		return path;
	}
}
