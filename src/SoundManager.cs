using UnityEngine;
using PlayData;

/// <summary>
/// BGM and sound effects. Clips come from Resources ("Sounds/name", the stage BGM "Sounds/bgmN").
/// Channels 0-2 hold one effect each (a loop such as the engine); channel -1 plays a one-shot.
/// Nothing starts while the sound is off (UserData.soundVolume 0).
/// </summary>
public class SoundManager : MonoBehaviour {
	AudioSource bgm;
	AudioSource oneShot;
	AudioSource[] channels = new AudioSource[3];
	AudioClip[] stageBgm = new AudioClip[9];

	void Awake() {
		bgm = gameObject.AddComponent<AudioSource>();
		bgm.loop = true;
		oneShot = gameObject.AddComponent<AudioSource>();
		for (int i = 0; i < channels.Length; i++) {
			channels[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	public void PlaySfx(string name, bool loop, int ch) {
		AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
		if (UserData.soundVolume <= 0 || clip == null) {
			return;
		}
		if (ch < 0 || ch >= channels.Length) {
			oneShot.PlayOneShot(clip);
			return;
		}
		channels[ch].clip = clip;
		channels[ch].loop = loop;
		channels[ch].Play();
	}
	public void PlaySe(string name) {
		PlaySfx(name, false, -1);
	}
	public void StopSe(string name) {
		for (int i = 0; i < channels.Length; i++) {
			StopSe(name, i);
		}
	}
	public void StopSe(string name, int ch) {
		if (channels[ch].clip != null && channels[ch].clip.name == name) {
			channels[ch].Stop();
		}
	}

	public void PlayBgm(string name) {
		PlayBgmClip(Resources.Load<AudioClip>("Sounds/" + name));
	}
	public void PlayBgm(int stageNo) {
		PlayBgmClip(stageBgm[stageNo]);
	}
	void PlayBgmClip(AudioClip clip) {
		if (UserData.soundVolume <= 0 || clip == null) {
			return;
		}
		bgm.clip = clip;
		bgm.Play();
	}
	public void StopBgm() {
		bgm.Stop();
	}
	// 鳴っている音をすべて止める
	public void Mute() {
		bgm.Stop();
		foreach (AudioSource ch in channels) {
			ch.Stop();
		}
	}

	public ResourceRequest LoadStageBgmAsync(int stageNo) {
		return Resources.LoadAsync<AudioClip>("Sounds/bgm" + stageNo);
	}
	public void SetStageBgm(int stageNo, Object asset) {
		stageBgm[stageNo] = asset as AudioClip;
	}
}

/// <summary>
/// Shortcuts to the kept SoundManager.
/// </summary>
public static class Sound {
	public static void StopBgm() {
		ControllerCenter.soundManager.StopBgm();
	}
	public static void StopSe(string name) {
		ControllerCenter.soundManager.StopSe(name);
	}
}
