/*
 * A singleton that is created the first time Instance is read and holds one settable FontManager
 * reference.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChangeFont
{
	public static ChangeFont Instance
	{
		get
		{
			if(_Instance == null)
			{
				_Instance = new ChangeFont();
			}
			return _Instance;
		}
	}
	private static ChangeFont _Instance = null;

	public FontManager 			FontManager { get; set; }
}
