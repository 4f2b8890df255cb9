/*
 * Draws a debugging overlay with a scrolling text graph of frame times, the real time since
 * startup and the number of frames counted. Initialize must run first: it spawns a GameObject
 * carrying the component and stores it as the instance Get returns.
 */
using System;
using UnityEngine;

namespace RALREVAN {
public class FrameCountTracker : MonoBehaviour {
	private const int c_iMaxStringLength = 160;
	
	private static FrameCountTracker s_instance;
	private Rect m_rectLabelFore;
	private GUIStyle m_pGUIStyleFore;
	private Rect m_rectLabelBack;
	private GUIStyle m_pGUIStyleBack;
	private string m_strGraph;
	private int m_iFrameCount;

	public static FrameCountTracker Get { get {
		return s_instance;
	}}

	public static void Initialize() {
		GameObject pNewFTObject = new GameObject();
		s_instance = pNewFTObject.AddComponent<FrameCountTracker>();
	}

	private void Start() {
		m_rectLabelFore = new Rect( 16.0f, 16.0f, Screen.width, Screen.height );
		m_rectLabelBack = new Rect( m_rectLabelFore.x + 1.0f, m_rectLabelFore.y + 1.0f, m_rectLabelFore.width, m_rectLabelFore.height );
		m_pGUIStyleFore = new GUIStyle();
		m_pGUIStyleFore.normal.textColor = Color.white;
		m_pGUIStyleFore.fontSize = 20;
		m_pGUIStyleBack = new GUIStyle();
		m_pGUIStyleBack.normal.textColor = Color.black;
		m_pGUIStyleBack.fontSize = 20;
	}

	/// <summary>
	/// Drawing the black label first, one pixel down and right, leaves it as a shadow behind the
	/// white one.
	/// </summary>
	private void OnGUI() {
		string strLabel = String.Format( "{0}\n{1:F2}\n{2}", m_strGraph, Time.realtimeSinceStartup, m_iFrameCount );
		GUI.Label( m_rectLabelBack, strLabel, m_pGUIStyleBack );
		GUI.Label( m_rectLabelFore, strLabel, m_pGUIStyleFore );
	}
	
	private void Update() {
		++m_iFrameCount;
		// Prepends one mark per frame by its duration: over 0.2 s '#', over 0.1 '+', over 0.05
		// '=', over 1/30 '-', else '.'; a 0.07 s frame adds '='.
		if( Time.deltaTime > 1.0f / 5.0f ) {
			m_strGraph = "#" + m_strGraph;
		}
		else if( Time.deltaTime > 1.0f / 10.0f ) {
			m_strGraph = "+" + m_strGraph;
		}
		else if( Time.deltaTime > 1.0f / 20.0f ) {
			m_strGraph = "=" + m_strGraph;
		}
		else if( Time.deltaTime > 1.0f / 30.0f ) {
			m_strGraph = "-" + m_strGraph;
		}
		else {
			m_strGraph = "." + m_strGraph;
		}

		// Cutting from the end keeps the newest 160 marks on the left.
		if( m_strGraph.Length > c_iMaxStringLength ) {
			m_strGraph = m_strGraph.Substring( 0, c_iMaxStringLength );
		}
	}

	private void LateUpdate() {}
}
}
