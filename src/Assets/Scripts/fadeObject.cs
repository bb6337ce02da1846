/*
 * Fades one sound-effect channel's AudioSource volume linearly to a target. The constructor sizes
 * a per-call step, then service is called repeatedly until it returns true, snapping the volume to
 * the target and storing the unscaled volume on the SoundManager.
 */
using System;
using UnityEngine;

[Serializable]
public class fadeObject
{
	public AudioSource source;
	public int channel;
	public float currentVolume;
	public float targetVolume;
	public float unscaledTargetVolume;
	public float fadeStep;
	public bool fadeDirection = true;
	public SoundManager soundManager;

	public fadeObject( SoundManager manager, int whichChannel, float target, float fadeTime, float unscaled_Volume )
	{
		soundManager = manager;

		channel = whichChannel;
		source = soundManager.sfx_channel[channel];
		currentVolume = source.volume;
		targetVolume = target;
		unscaledTargetVolume = unscaled_Volume;
		if ( currentVolume < targetVolume )
		{
			fadeDirection = true;
			// The step assumes 50 service calls per second: going from 0.2 to 1.0 with fadeTime 2
			// gives 0.8 / 100 = 0.008 per call.
			fadeStep = ( targetVolume - currentVolume ) / ( 50 * fadeTime );
		}
		else
		{
			fadeDirection = false;
			fadeStep = ( currentVolume - targetVolume ) / ( 50 * fadeTime );
		}
	}

	public bool service()
	{
		bool ret = false;
		if ( fadeDirection == true )
		{
			source.volume += fadeStep;
			if ( source.volume >= targetVolume )
				ret = true;
		}
		else
		{
			source.volume -= fadeStep;
			if ( source.volume <= targetVolume )
			{
				ret = true;
				// A fade down to zero or below also stops the channel.
				if ( targetVolume <= 0 )
					soundManager.stopSFX( channel );
			}
		}
		if ( ret == true )
		{
			source.volume = targetVolume;
			soundManager.sfx_channel_input_volume[channel] = unscaledTargetVolume;
			return true;
		}
		else
			return false;
	}

	public void jumpToTarget()
	{
		source.volume = unscaledTargetVolume * ( soundManager.masterVolume * soundManager.sfxMasterVolume );
	}
}
