/*
 * Writes a message to the Unity console only while LOG_ENABLED is true.
 */
using UnityEngine;

public class Log
{
	public static bool 	LOG_ENABLED 		= true;
	
	public static void l(string print)
	{
        if (LOG_ENABLED)
		    Debug.Log(print);
    }
}
