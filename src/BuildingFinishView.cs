/*
 * Shows a celebration panel when a building is finished. BuildingManager.OnFinish calls Show,
 * which remembers the instance, reports it to the main quest and gives the building to the
 * Displayer. When the Displayer raises FinishLoading, the model is placed over the instance, and
 * the reward labels and icons are filled in before the panel opens. Update orbits FinishCamera
 * around the instance. Close and the close text wait TimeThreshold seconds after enabling, and
 * disabling plays a full-screen ad once a building has been shown.
 */
using System.Collections.Generic;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Module.Building;
using Debuger = MyDebuger.Debuger;

public class BuildingFinishView : YcPanel
{
    [MonoBean] private BuildingManager _buildingManager;

    public BuildingDisplayer Displayer;
    public UnityEngine.GameObject FinishCamera;
    public UnityEngine.GameObject Content;
    public UILabel Building;
    public UILabel EarnCoin;
    public UILabel EarnGem;
    public UILabel EarnXp;

    public UnityEngine.GameObject ImgCoin;
    public UnityEngine.GameObject ImgGem;
    public UnityEngine.GameObject ImgXp;

    public List<System.Action> OnFinishViewClosed;

    public UnityEngine.GameObject FullAd;

    public UnityEngine.GameObject CloseText;

    protected override void Awake()
    {
        base.Awake();
        _buildingManager.OnFinish += Show;
        Displayer.FinishLoading += OnDisplayerFinishLoading;
    }

    void OnDisplayerFinishLoading(BuildingDisplayer buildingDisplayer)
    {
        // Uses the instance stored by Show, so Show must set _buildingInstance before it assigns
        // Displayer.Building.
        Displayer.transform.position = _buildingInstance.Bounds.center;
        Displayer.transform.rotation = UnityEngine.Quaternion.identity;
        Displayer.transform.RotateAround(_buildingInstance.Bounds.center, UnityEngine.Vector3.up,_buildingInstance.Rotation);
        Displayer.transform.localScale = UnityEngine.Vector3.one;
        // Dividing by the panel's lossy scale cancels that scale; with a lossy scale of 0.5, each
        // axis gets 2.0002.
        Displayer.transform.localScale = new UnityEngine.Vector3(1.0001f/transform.lossyScale.x, 1.0001f/transform.lossyScale.y, 1.0001f/transform.lossyScale.z);


        
        BuildingInfo info = buildingDisplayer.Building;
        Building.text = info.BuildingName;
        EarnCoin.text = string.Format("+ {0}", info.GainGold);
        EarnGem.text = string.Format("+ {0}", info.GainGem);
        EarnXp.text = string.Format("+ {0}", info.GainExp);
        gameObject.SetActiveRecursively(true);

        // Only nonzero rewards keep their icon, and the kept icons are centred on x: one at 0, two
        // at -45 and 45, three at -85, 0 and 85.
        List<UnityEngine.GameObject> images = new List<UnityEngine.GameObject>();
        if (info.GainGold == 0)
        {
            ImgCoin.SetActiveRecursively(false);
        }
        else
        {
            images.Add(ImgCoin);
        }
        if (info.GainGem == 0)
        {
            ImgGem.SetActiveRecursively(false);
        }
        else
        {
            images.Add(ImgGem);
        }
        if (info.GainExp == 0)
        {
            ImgXp.SetActiveRecursively(false);
        }
        else
        {
            images.Add(ImgXp);
        }
        if (images.Count == 1)
        {
            images[0].transform.localPosition = new UnityEngine.Vector3(0, images[0].transform.localPosition.y, 0);
        }
        else if (images.Count == 2)
        {
            images[0].transform.localPosition = new UnityEngine.Vector3(-45, images[0].transform.localPosition.y, 0);
            images[1].transform.localPosition = new UnityEngine.Vector3(45, images[1].transform.localPosition.y, 0);
        }
        else if (images.Count == 3)
        {
            images[0].transform.localPosition = new UnityEngine.Vector3(-85, images[0].transform.localPosition.y, 0);
            images[1].transform.localPosition = new UnityEngine.Vector3(0, images[1].transform.localPosition.y, 0);
            images[2].transform.localPosition = new UnityEngine.Vector3(85, images[2].transform.localPosition.y, 0);
            
        }

        DailyQuest.Instance.FinishBuilding();
    }

    public void Show(BuildingInstance buildingInstance)
    {
        _buildingInstance = buildingInstance;
        Debuger.Log("Show " + buildingInstance.Name);
        MainQuest.Instance.FinishBuilding(buildingInstance.Name);

        // The repertory is looked up by the instance name, giving the BuildingInfo whose rewards
        // the labels later show.
        var building = _buildingManager.Repertory[buildingInstance.Name];
        Displayer.Building = building;
        GetComponent<UIPlaySound>().Play();
    }

    private BuildingInstance _buildingInstance;
    public float Height;
    public float Speed;
    public float Dist;
    private float _rotation;
    private bool _active;

    /// <summary>
    /// Holds the realtime at enable, or -1 while disabled; Close and CloseText compare against it.
    /// </summary>
    private float time = -1f;
    public float TimeThreshold = 1f;

    protected override void OnEnable()
    {
        base.OnEnable();
        time = UnityEngine.Time.realtimeSinceStartup;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (Displayer.Building != null && FullAd != null)
        {
            // Needs FullAd to carry a UIFullAd component.
            FullAd.GetComponent<UIFullAd>().Play();
        }
        time = -1f;
    }


    public void Close()
    {

        // A tap sooner than TimeThreshold seconds after enabling is ignored. Only Content is
        // hidden, not the panel itself.
        if (UnityEngine.Time.realtimeSinceStartup - time >= TimeThreshold)
        {
            Content.SetActiveRecursively(false);
        }
    }

    void Update()
    {
        _active = true;
        // _rotation is in radians, as Mathf.Cos and Mathf.Sin take, and grows by Speed per second.
        _rotation += Speed*UnityEngine.Time.deltaTime;
        if (_buildingInstance != null)
        {

            // Orbit radius and height scale with the building's half width. With extents.x 4, Dist
            // 3 gives radius 12, and Height 2 puts the camera 8 above the centre.
            float dist = _buildingInstance.Bounds.extents.x*Dist;
            float height = _buildingInstance.Bounds.center.y + _buildingInstance.Bounds.extents.x * Height;

            CloseText.gameObject.SetActiveRecursively(UnityEngine.Time.realtimeSinceStartup - time >= TimeThreshold);
            FinishCamera.transform.localPosition = new UnityEngine.Vector3(dist * UnityEngine.Mathf.Cos(_rotation),height, dist*UnityEngine.Mathf.Sin(_rotation));
        }
        CloseText.gameObject.SetActiveRecursively(UnityEngine.Time.realtimeSinceStartup - time >= TimeThreshold);
    }
}
