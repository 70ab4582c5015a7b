/*
 * Maps a slider's 0–1 position linearly onto Range to drive a float material property, showing the
 * result on a label.
 */
using UnityEngine;

public class BiasTool : MonoBehaviour
{
    public Material Material;
    public string Key;
    public Vector2 Range;
    public UILabel Label;
    public UISlider Slider;

    private void Start()
    {
        float value = Material.GetFloat(Key);
        Slider.onChange.Add(new EventDelegate(UpdateValue));
        // Inverse of the mapping in UpdateValue, e.g. Range (0, 2) and stored 0.5 give 0.25.
        Slider.value = (value - Range.x) / (Range.y - Range.x);
    }

    void UpdateValue()
    {
        float value = Slider.value * (Range.y - Range.x) + Range.x;
        Material.SetFloat(Key, value);
        // Shows the value read back from the material.
        Label.text = Material.GetFloat(Key).ToString();
    }
}
