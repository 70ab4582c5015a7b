/*
 * Binds the settings panel to stored preferences. The sensitivity and view-distance sliders save
 * on change and update their labels, and paired on/off buttons write the sound and notification
 * flags. Update, also run on enable, shows the button matching each flag and sets listener volume
 * from the sound flag.
 */
using System;
using Libs;
using UnityEngine;
using Application = UnityEngine.Application;
using Debuger = MyDebuger.Debuger;

public class Settings : MonoBehaviour
{
	public UIButton SoundOn, SoundOff;
	public UIButton NotiOn, NotiOff;

    public UIProgressBar Sensitivity;
    public UILabel SensitivityLabel;
    public UIProgressBar ViewDist;
    public UILabel ViewDistLabel;

    // Use this for initialization
    void Awake()
    {
        Sensitivity.value = Pref.GetFloat("Sensitivity", 0.5f);
        ViewDist.value = Pref.GetFloat("ViewDist", 0.75f);

        Sensitivity.onChange.Add(new EventDelegate(() =>
        {
            Pref.SetFloat("Sensitivity", Sensitivity.value);
            // The label reads value*100+50, so the default 0.5 shows 100% and the two ends show
            // 50% and 150%.
            SensitivityLabel.text = string.Format("{0}%", (int)(Sensitivity.value * 100 + 50));
        }));

        ViewDist.onChange.Add(new EventDelegate(() =>
        {
            Pref.SetFloat("ViewDist", ViewDist.value);
            ViewDistLabel.text = string.Format("{0}m", CalcViewDist(ViewDist.value) * Voxel.Config.ChunkX);
        }));

        SoundOn.onClick.Add(new EventDelegate(() =>
        {
            // Each button stores the opposite state: pressing the visible SoundOn stores 0, which
            // mutes the listener and swaps in SoundOff on the next Update.
            Pref.SetInt("Sound", 0);
        }));
        SoundOff.onClick.Add(new EventDelegate(() =>
        {
            Pref.SetInt("Sound", 1);
        }));

        NotiOn.onClick.Add(new EventDelegate(() =>
        {
            Pref.SetInt("Notification", 0);
            if (Platform.SetNotification!=null)
            {
                Platform.SetNotification(false);
            }
        }));
        NotiOff.onClick.Add(new EventDelegate(() =>
        {
            Pref.SetInt("Notification", 1);
            if (Platform.SetNotification!=null)
            {
                Platform.SetNotification(true);
            }
        }));

    }

	void OnEnable()
	{
		Update();
	}
		
	void Update()
	{
        SoundOn.gameObject.SetActiveRecursively(Pref.GetInt("Sound", 1)==1);
        SoundOff.gameObject.SetActiveRecursively(Pref.GetInt("Sound", 1) == 0);

        AudioListener.volume = Pref.GetInt("Sound", 1);

        NotiOn.gameObject.SetActiveRecursively(Pref.GetInt("Notification", 1)==1);
        NotiOff.gameObject.SetActiveRecursively(Pref.GetInt("Notification", 1)==0);
	}

	public static float CalcSensitivity(float value)
	{
		// Maps 0..1 onto 0.85..1.15, with 1 at the default 0.5.
		return ((value - 0.5f) * 0.3f) +1;
	}
public static int[] Range=new int[]{20,16,12,9,7};
	/// <summary>
	/// Returns a chunk count, which the label multiplies by ChunkX. Chunks narrower than 25 get 6
	/// to 9. Otherwise it lerps from 4 to the Range entry for the compute level: level 2 at 0.5
	/// gives 8. A level past the table gives 5.
	/// </summary>
	public static int CalcViewDist(float value)
	{
		int min = 4;
		if (Voxel.Config.ChunkX < 25)
		{
			return (int)Mathf.Lerp(6, 9, value);
		}
		if (Range.Length<=RenderManager.ComputeLevel)
		{
			return 5;
		}
		return (int)Mathf.Lerp(min, Range[RenderManager.ComputeLevel], value);
	}


}
