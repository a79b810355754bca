/*
 * Log discards its text, so every UtilDebug.Log call prints nothing.
 */
using UnityEngine;

using System.Xml.Serialization;





public class UtilDebug: MonoBehaviour
{
	public static void Log (string str)
	{		
	}
}
