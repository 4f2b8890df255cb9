// Stands in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame): clips step through their frames as frame time passes, setting the sprite's id.
using UnityEngine;

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop, Once, PingPong, Single
	}

	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>
/// Plays one clip on the sprite beside it. Loop and PingPong go on; Once stops on its last frame
/// and Single shows its first frame only.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
	private tk2dSpriteAnimationClip m_pClip;
	private float m_fClipTime;		//	In frames.
	private float m_fClipFps;
	private bool m_bPlaying;
	private int m_iShownFrame = -1;

	public tk2dSpriteAnimationClip CurrentClip { get { return m_pClip; } }
	public bool Playing { get { return m_bPlaying; } }

	/// <summary>
	/// The current clip's frames per second; set after Play to change the speed.
	/// </summary>
	public float ClipFps
	{
		get { return m_fClipFps; }
		set { m_fClipFps = value; }
	}

	public bool IsPlaying(tk2dSpriteAnimationClip pClip)
	{
		return m_bPlaying && m_pClip == pClip;
	}

	public void Play(tk2dSpriteAnimationClip pClip)
	{
		PlayFromFrame(pClip, 0);
	}

	public void PlayFromFrame(int iFrame)
	{
		PlayFromFrame(m_pClip, iFrame);
	}

	public void PlayFromFrame(tk2dSpriteAnimationClip pClip, int iFrame)
	{
		m_pClip = pClip;
		m_bPlaying = pClip != null && pClip.frames.Length > 0;
		if (!m_bPlaying)
			return;
		m_fClipFps = pClip.fps;
		m_iShownFrame = -1;
		if (pClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
		{
			ShowFrame(0);
			m_bPlaying = false;
			return;
		}
		m_fClipTime = iFrame;
		ShowFrame(FrameAt(iFrame));
	}

	void Update()
	{
		if (!m_bPlaying)
			return;
		m_fClipTime += Time.deltaTime * m_fClipFps;
		int iFrame = (int)m_fClipTime;
		int iCount = m_pClip.frames.Length;
		if (m_pClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && iFrame >= iCount)
		{
			ShowFrame(iCount - 1);
			m_bPlaying = false;
			return;
		}
		ShowFrame(FrameAt(iFrame));
	}

	private int FrameAt(int iFrame)
	{
		int iCount = m_pClip.frames.Length;
		switch (m_pClip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Once:
				return Mathf.Min(iFrame, iCount - 1);
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
			{
				if (iCount == 1)
					return 0;
				int iCycle = iFrame % (2 * iCount - 2);
				return iCycle < iCount ? iCycle : 2 * iCount - 2 - iCycle;
			}
			default:
				return iFrame % iCount;
		}
	}

	private void ShowFrame(int iFrame)
	{
		if (iFrame == m_iShownFrame)
			return;
		m_iShownFrame = iFrame;
		tk2dBaseSprite pSprite = GetComponent<tk2dBaseSprite>();
		tk2dSpriteAnimationFrame pFrame = m_pClip.frames[iFrame];
		if (pSprite != null)
			pSprite.SetSprite(pFrame.spriteCollection ?? pSprite.Collection, pFrame.spriteId);
	}
}
