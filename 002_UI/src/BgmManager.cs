/*
 * Plays background tracks loaded from Resources under "bgm/", one at a time, through a static
 * instance set in Awake. Play turns a track number into a file name by its integer value.
 * FeedOutPlay fades the volume to zero, then PlayAfterFeedOut restores the saved volume and plays
 * the requested track.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgmManager : MonoBehaviour {

	static BgmManager main;
	AudioSource soundObj;
 
	List<string> fileList;
	CommonFunction.BgmNo playingBgmNo = CommonFunction.BgmNo.none;
	CommonFunction.BgmNo tmpBgmNo = CommonFunction.BgmNo.none;
	/// <summary>
	/// Volume saved when a fade begins, and put back before the next track plays.
	/// </summary>
	float baseVolume;
	bool isFeedOuting;

	// Use this for initialization
	void Awake () {
		main = this;

		soundObj = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start () {
		fileList = new List<string>();
		
		fileList.Add("001_title");
		fileList.Add("002_home");
		fileList.Add("003_boss");
		fileList.Add("004_boss2");
		fileList.Add("005_win");
		fileList.Add("006_title_short");
	}
	
	public static BgmManager GetInstance(){
		return main;
	}

	public void SetVolume(float value){
		soundObj.volume = value;
	}

	public  void Play(CommonFunction.BgmNo bgmNo){
		// Asking for the track that is already playing leaves it running without restarting.
		if(playingBgmNo == bgmNo){
			return;
		}
		if(bgmNo == CommonFunction.BgmNo.none){
			return;
		}
		// The enum's integer value is the list index, so a value of 2 would load "bgm/003_boss".
		int no = (int)bgmNo;
		
		// Before Start has built the list, calls return here without playing or recording the track.
		if(fileList == null || fileList.Count == 0 || no >= fileList.Count){
			return;
		}
		playingBgmNo = bgmNo;
		
		soundObj.clip = Resources.Load<AudioClip>("bgm/" + fileList[no]);
		soundObj.Play();
	}
	
	public  void Stop(){
		if(soundObj.clip == null || soundObj.isPlaying == false){
			return;
		}
		
		playingBgmNo = CommonFunction.BgmNo.none;
		soundObj.Stop();
	}

	public void FeedOutPlay(CommonFunction.BgmNo bgmNo, float feedOutTime){
		if(playingBgmNo == bgmNo){
			return;
		}
		tmpBgmNo = bgmNo;

		// Only the first fade in a chain saves the volume, because a fade that interrupts another
		// would save the partly lowered level.
		if(!isFeedOuting){
			baseVolume = soundObj.volume;
		}
		if(isFeedOuting){
			iTween.Stop(gameObject);
			CancelInvoke("PlayAfterFeedOut");
		}

		isFeedOuting = true;
		iTween.ValueTo (gameObject, iTween.Hash ("from", soundObj.volume, "to", 0, "time", feedOutTime,
		                                         "onupdate", "DoFeedout", "oncomplete", "PlayAfterFeedOut", "oncompletetarget", gameObject));
		Invoke("PlayAfterFeedOut", feedOutTime);
	}

	void DoFeedout(float value){
		soundObj.volume = value;
	}

	void PlayAfterFeedOut(){
		soundObj.volume = baseVolume;
		isFeedOuting = false;
		Play(tmpBgmNo);
	}

	public CommonFunction.BgmNo GetPlayingBgmNo(){
		return playingBgmNo;
	}
}
