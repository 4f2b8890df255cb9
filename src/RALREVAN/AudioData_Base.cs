/*
 * Keeps audio clip and audio group settings keyed by a context string, and answers volume lookups
 * through one globally reachable instance. Awake registers the component as that instance and
 * OnDestroy clears it, so Get returns null before Awake and after destruction. The serialized
 * lists are copied into the lookup dictionaries only when Initialize is called. Until then every
 * lookup misses: GetAudioClipData returns null and both volume getters return 1.
 */
using UnityEngine;

using RALREVAN.Util;

using System;
using System.Collections.Generic;

namespace RALREVAN
{
  public class AudioData_Base : BaseBehaviour
  {
    [Serializable]
    public class AudioClipData
    {
      public string  Context;
      public AudioClip  AudioClip;
      public string  AudioClipPath;
      [Range(0.0f, 1.0f)]
      public float  Volume = 1f;
    }
    [Serializable]
    public class AudioGroupData
    {
      public string  Context;
      [Range(0.0f, 1.0f)]
      public float  Volume = 1f;
    }

    static AudioData_Base  s_instance;

    public List<AudioClipData>  AudioClips;
    public List<AudioGroupData>  AudioGroups;

    protected Dictionary<string, AudioClipData>  m_dct_strContext_to_pAudioClip = new Dictionary<string, AudioClipData>();
    protected Dictionary<string, AudioGroupData>  m_dct_strContext_to_pAudioGroup = new Dictionary<string, AudioGroupData>();

    public static AudioData_Base  Get
    {
      get
      {
        return s_instance;
      }
    }

    void  Awake()
    {
      s_instance = this;
    }
    void OnDestroy()
    {
      s_instance = null;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key. So calling this twice, or listing two entries with
    /// the same Context, throws, and a null Context throws as well.
    /// </summary>
    public virtual void Initialize()
    {
      if (AudioClips != null)
      {
        foreach (var pData in AudioClips)
          AddAudioClipData(pData);
      }

      if (AudioGroups != null)
      {
        foreach (var pData in AudioGroups)
          AddAudioGroupData(pData);
      }
    }

    public void  AddAudioClipData(AudioClipData pData)
    {
      m_dct_strContext_to_pAudioClip.Add(pData.Context, pData);
    }
    public void  AddAudioGroupData(AudioGroupData pData)
    {
      m_dct_strContext_to_pAudioGroup.Add(pData.Context, pData);
    }

    public AudioClipData  GetAudioClipData(string strContext)
    {
      return m_dct_strContext_to_pAudioClip.TryGetValueOrReturnDefault(strContext);
    }

    public float  GetAudioClipVolume(string strContext)
    {
      AudioClipData pData;
      if (m_dct_strContext_to_pAudioClip.TryGetValue(strContext, out pData))
        return pData.Volume;
      // An unknown context falls back to full volume 1.
      return 1f;
    }

    public float  GetAudioGroupVolume(string strContext)
    {
      AudioGroupData pData;
      if (m_dct_strContext_to_pAudioGroup.TryGetValue(strContext, out pData))
        return pData.Volume;
      return 1f;
    }
  }
}
