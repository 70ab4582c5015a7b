/*
 * Runs a scripted in-game tutorial as a chain of steps, then loads the main level. Start locks
 * block-selection input and hands six nested task objects to PlayTasks, which plays them one at a
 * time and polls each until its state reaches Finished. Each task's Play starts a coroutine on a
 * scene component that shows hints, subscribes to game events and flips shared static switches on
 * CubeSelector, BuildingManager and BuildingBlock. The static stepName records the step last
 * entered, for analytics events and for the skip report. PlayGame, reached from the final screen
 * or by skipping, restores those switches, marks the tutorial as done and loads the level
 * asynchronously while Update drives the progress bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World.GameUtils;

public class Guide : YcBehaviour
{
    /// <summary>
    /// Shared by every task and overwritten on each step entry. Loading reads it to report the step
    /// where the player skipped.
    /// </summary>
    public static string stepName;

    /// <summary>
    /// Base state machine for one tutorial step. State starts at Stop, and the only moves are Stop
    /// to Playing in Play and Playing to Finished in Finish. Either call made out of order throws,
    /// so each task instance can play only once.
    /// </summary>
    public class GuideTask
    {
        public enum TaskState
        {
            Stop,
            Playing,
            Finished
        }

        public TaskState State;

        public virtual void Play()
        {
            if (State != TaskState.Stop)
                throw new Exception();

            State = TaskState.Playing;
        }

        public virtual void Finish()
        {
            if (State != TaskState.Playing)
                throw new Exception();

            State = TaskState.Finished;
        }
    }

    [Serializable]
    public class LookAroundTask : GuideTask
    {
        public GameObject Main;

        public PersonCamera Camera;
        public float Goal = 50.0f;
        /// <summary>
        /// Running sum of absolute per-axis camera movement since Play. Turning back and forth adds
        /// to it rather than cancelling out.
        /// </summary>
        private Vector2 _total;
        private Vector2 _last;

        /// <summary>
        /// base.Play runs first so a second Play throws before any hint is shown or a second
        /// coroutine is started.
        /// </summary>
        public override void Play()
        {
            base.Play();
            Guide.stepName = "LookAround";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            Main.SetActiveRecursively(true);
            _last = new Vector2(Camera.x, Camera.y);
            Camera.StartCoroutine(CheckCameraDistance());
        }

        /// <summary>
        /// Polls once per frame and compares the length of the per-axis totals with Goal. Example:
        /// 30 units of total x movement and 40 of y give a magnitude of exactly 50, which does not
        /// exceed the default Goal, so the step goes on until a little more turning is added.
        /// </summary>
        IEnumerator CheckCameraDistance()
        {
            while (true)
            {
                _total.x += Mathf.Abs(Camera.x - _last.x);
                _total.y += Mathf.Abs(Camera.y - _last.y);
                _last = new Vector2(Camera.x, Camera.y);
                if (_total.magnitude > Goal)
                {
                    Finish();
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Hides the hint before base.Finish changes the state, so the hint is already gone when
        /// PlayTasks sees Finished.
        /// </summary>
        public override void Finish()
        {
            Main.SetActiveRecursively(false);
            base.Finish();
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);
        }
    }

    [Serializable]
    public class MoveTask : GuideTask
    {
        public GameObject Main;
        public GameObject JumpMain;

        public Player Player;
        public JumpButton JumpButton;
        public GameObject Joystick;
        public GameObject Hand;
        public float Goal = 20.0f;

        private Vector2 _last;
        private Vector2 _total;
        private bool jump;

        /// <summary>
        /// Holds two phases in one coroutine. In the first, the player walks until the summed x/z
        /// distance passes Goal. In the second, the player must press the jump button. Once the
        /// jump is seen it waits 1.2 seconds and calls Finish.
        /// </summary>
        IEnumerator CheckMoveDist()
        {
            Guide.stepName = "Move";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            while (true)
            {
                // The player's z coordinate is kept in _last.y and _total.y, so both counts
                // measure ground-plane movement and ignore height.
                _total.x += Mathf.Abs(this.Player.transform.position.x - _last.x);
                _total.y += Mathf.Abs(this.Player.transform.position.z - _last.y);
                _last = new Vector2(this.Player.transform.position.x, this.Player.transform.position.z);
                // After a little more than 2 units of walking, the pointing hand is hidden while
                // the move hint stays up until Goal is passed.
                if (_total.magnitude > 2f)
                {
                    Hand.SetActiveRecursively(false);
                }

                if (_total.magnitude > Goal)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Main.SetActiveRecursively(false);
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);


            Guide.stepName = "Jump";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            JumpMain.SetActiveRecursively(true);
            this.JumpButton.gameObject.SetActiveRecursively(true);
            // Subscribed only after walking is done, so jump presses made earlier do not count.
            this.JumpButton.OnClickAction += OnJump;
            while (!jump)
            {
                yield return new WaitForEndOfFrame();
            }
            JumpMain.SetActiveRecursively(false);
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);
            yield return new WaitForSeconds(1.2f);
            this.Finish();

        }

        /// <summary>
        /// Unsubscribes itself on the first press, so later presses do not reach this task.
        /// </summary>
        void OnJump()
        {
            this.jump = true;
            this.JumpButton.OnClickAction -= OnJump;
        }

        public override void Play()
        {
            base.Play();

            Main.SetActiveRecursively(true);
            Joystick.SetActiveRecursively(true);
            // Seeds _last with the current position before the coroutine starts. Otherwise the
            // first frame would count the distance from the origin.
            _last = new Vector2(Player.transform.position.x, Player.transform.position.z);
            Player.StartCoroutine(CheckMoveDist());
        }

        /// <summary>
        /// Hides the joystick and jump button that stayed visible through both phases. Main and
        /// JumpMain were already hidden by the coroutine.
        /// </summary>
        public override void Finish()
        {
            
            Joystick.SetActiveRecursively(false);
            this.JumpButton.gameObject.SetActiveRecursively(false);
            base.Finish();
        }
    }

    [Serializable]
    public class PlaceRemoveBlockTask : GuideTask
    {
        public UnityWorld World;
        public GameObject Place;
        public GameObject Remove;
        public PersonCamera Camera;
        public Player Player;
        public GameObject Target;

        public Vector3 Offset = new Vector3(2.5f, 0f, 0.5f);
        private bool _added;
        private bool _removed;

        public override void Play()
        {
            base.Play();
            // Subscribes to the static CubeSelector.BlockAdded before the coroutine starts, so a
            // block added at any point after Play counts.
            CubeSelector.BlockAdded += OnBlockAdded;
            Camera.StartCoroutine(CheckPlaceAndRemove());
        }

        /// <summary>
        /// Once a block is placed, click is disabled and hold is enabled, so the next action the
        /// selector allows is a hold. The handler then unsubscribes itself.
        /// </summary>
        void OnBlockAdded()
        {
            _added = true;
            CubeSelector.EnableClick = false;
            CubeSelector.EnableHold = true;
            CubeSelector.BlockAdded -= OnBlockAdded;
        }

        /// <summary>
        /// Two phases: place a block at a highlighted target, then remove a block. While waiting in
        /// each phase the camera is pointed at the target's collider centre every frame.
        /// </summary>
        IEnumerator CheckPlaceAndRemove()
        {
            Guide.stepName = "PlaceBlock";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            Target.SetActiveRecursively(true);
            CubeSelector.EnableClick = true;
            CubeSelector.FixedPosition = false;
            Place.SetActiveRecursively(true);
            // The player is placed at a fixed spot and one frame passes before that position is
            // read back, so the target is laid out from the new position.
            Player.transform.position = new Vector3(0f, 4f, 0f);
            yield return new WaitForEndOfFrame();
            var position = GameUtils.ObjectToWorld(Player.transform.position);
            // The target's y is pinned at 2.5 and the x/z come from the converted player position,
            // shifted by Offset. Example: a converted position of (0, y, 0) with the default
            // Offset puts the target at (2.5, 2.5, 0.5).
            Target.transform.position = new Vector3(position.x, 2.5f, position.z) + Offset;
            while (true)
            {
                Camera.LookAt(Target.GetComponent<Collider>().bounds.center);
                if (_added)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Place.SetActiveRecursively(false);
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);

            Guide.stepName = "RemoveBlock";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            Remove.SetActiveRecursively(true);
            // Raises the target by one unit for the removal phase.
            Target.transform.position += Vector3.up;
            // Hooked only after placement, so only removals from this point finish the step.
            World.OnBlockRemoved += OnBlockRemoved;
            while (true)
            {
                Camera.LookAt(Target.GetComponent<Collider>().bounds.center);
                if (_removed)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Remove.SetActiveRecursively(false);

            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);

            Finish();
        }
        
        void OnBlockRemoved(UnityWorld w, UnityWorld.BlockEvent e)
        {
            _removed = true;
            World.OnBlockRemoved -= OnBlockRemoved;
        }

        /// <summary>
        /// Puts the three selector switches into a state where FixedPosition is false and both
        /// click and hold are off. The next task starts from that state.
        /// </summary>
        public override void Finish()
        {
            Target.SetActiveRecursively(false);
            CubeSelector.FixedPosition = false;
            CubeSelector.EnableClick = false;
            CubeSelector.EnableHold = false;
            base.Finish();
        }
    }

    [Serializable]
    public class FinishBuildingTask : GuideTask
    {
        public GameObject Main;
        public BuildingManager Manager;
        public Player Player;
        public PersonCamera Camera;
        public GameObject Circle;

        public string Building;
        public Vector3 Position = new Vector3(-5f, 3f, -5f);
        public float Radius = 4f;
        public BuildingFinishView FinishView;

        private bool _finished;

        /// <summary>
        /// Building must name an entry in the repertory. List.Find returns null when nothing
        /// matches, and reading info.Size would then fail. The new building spans from the
        /// converted Position to that point plus info.Size.
        /// </summary>
        public override void Play()
        {
            base.Play();
            Main.SetActiveRecursively(true);

            var position = GameUtils.ObjectToWorld(Position);
            var info = Manager.Repertory.Buildings.Find(item => item.BuildingName == this.Building);
            var instance = Manager.Add(position, position + info.Size,
                0, info, false);
            // StartCoroutine runs CheckFinish up to its first yield during this call. The circle
            // is therefore activated before the lines below position it, both within the same
            // frame.
            Player.StartCoroutine(CheckFinish(instance));

            // The circle is centred on the building's bounds at a fixed height of 3, and its
            // sphere collider radius is set from Radius.
            Circle.transform.position = new Vector3(instance.Bounds.center.x, 3, instance.Bounds.center.z);
            Circle.GetComponent<SphereCollider>().radius = Radius;
        }
        
        /// <summary>
        /// Unlike the other tasks, this coroutine does not call Finish. After the building
        /// completes it hooks FinishView.OnHide, and the task ends only when that view is hidden.
        /// PlayTasks waits until then, whatever the trailing two-second wait does.
        /// </summary>
        IEnumerator CheckFinish(BuildingInstance instance)
        {
            Guide.stepName = "FinishBuilding";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            Manager.OnFinish += OnBuildingFinish;
            Circle.SetActiveRecursively(true);
            yield return new WaitForSeconds(0.2f);
            Player.MoveToBuilidng(instance, 4);
            while (true)
            {
                Camera.LookAt(instance.Bounds.center);
                if (_finished)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);
            FinishView.OnHide += OnViewClose;
            yield return new WaitForSeconds(2f);
        }

        /// <summary>
        /// Unsubscribes before finishing, so hiding the view again does not call Finish a second
        /// time, which would throw.
        /// </summary>
        private void OnViewClose(YcPanel ycPanel)
        {
            FinishView.OnHide -= OnViewClose;
            this.Finish();
        }

        /// <summary>
        /// Sets the flag polled by CheckFinish and unsubscribes, so later buildings finishing do
        /// not touch this task.
        /// </summary>
        void OnBuildingFinish(BuildingInstance buildingInstance)
        {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
        }

        public override void Finish()
        {
            base.Finish();
        }
    }

    [Serializable]
    public class QuickFinishTask : GuideTask
    {
        public GameObject Main;
        public BuildingManager Manager;
        public Player Player;
        public PersonCamera Camera;
        public GameObject Circle;

        public string Building;
        public Vector3 Position = new Vector3(-5f, 3f, -5f);
        public float Radius = 4f;

        public GameObject BuildingState;
        public GameObject FastBuildTip;
        public GameObject FastBuildBtn;
        public GameObject FastTap;
        public GameObject BlackBg;

        private bool _finished;

        public override void Play()
        {
            base.Play();
            var position = GameUtils.ObjectToWorld(Position);
            var info = Manager.Repertory.Buildings.Find(item => item.BuildingName == this.Building);
            var instance = Manager.Add(position, position + info.Size,
                0, info, false);
            Player.StartCoroutine(CheckFinish(instance));

            Circle.transform.position = new Vector3(instance.Bounds.center.x, 3, instance.Bounds.center.z);
            Circle.GetComponent<SphereCollider>().radius = Radius;

            // Sets Free on this building only. Main stays hidden until the coroutine shows it
            // after its 0.2-second wait.
            instance.Free = true;
        }

        /// <summary>
        /// Lets the tip phase end early. Otherwise the tip stays up for two seconds of real time.
        /// </summary>
        public bool hideTip;
        IEnumerator CheckFinish(BuildingInstance instance)
        {
            Guide.stepName = "QuickFinish";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            Manager.OnFinish += OnBuildingFinish;
            // Points the status display's Lock at this building and turns off
            // BuildingBlock.EnableBuild. The lock is cleared at the end of this coroutine. The
            // build switch stays off until PlayGame turns it back on.
            BuildingState.GetComponent<BuildingStateDisplay>().Lock = instance;
            BuildingBlock.EnableBuild = false;

            Circle.SetActiveRecursively(true);
            yield return new WaitForSeconds(0.2f);
            Main.SetActiveRecursively(true);
            Player.MoveToBuilidng(instance);

            FastBuildTip.SetActiveRecursively(true);
            FastBuildBtn.SetActiveRecursively(false);
            FastTap.SetActiveRecursively(false);
            BlackBg.SetActiveRecursively(false);
            // Uses realtimeSinceStartup rather than WaitForSeconds, so the two-second limit holds
            // even if Time.timeScale is changed. The loop checks once per frame.
            float startTime = Time.realtimeSinceStartup;
            while (!hideTip && Time.realtimeSinceStartup - startTime < 2f)
                yield return null;
            // Swaps the tip for the fast-build controls, the tap hint and the dark background in
            // one frame.
            FastBuildTip.SetActiveRecursively(false);
            FastBuildBtn.SetActiveRecursively(true);
            FastTap.SetActiveRecursively(true);
            BlackBg.SetActiveRecursively(true);
            
            BuildingState.SetActiveRecursively(true);
            while (true)
            {
                Camera.LookAt(instance.Bounds.center);
                if (_finished)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);
            BuildingState.GetComponent<BuildingStateDisplay>().Lock = null;
            BuildingState.SetActiveRecursively(false);
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);
            yield return new WaitForSeconds(2f);
            this.Finish();
        }

        void OnBuildingFinish(BuildingInstance buildingInstance)
        {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
        }

        public override void Finish()
        {
            base.Finish();
        }
    }

    [Serializable]
    public class FastBuildingTask : GuideTask
    {
        public GameObject Main;
        public BuildingManager Manager;
        public Player Player;
        public PersonCamera Camera;
        public GameObject Circle;
        public GameObject BuildingButton;
        public GameObject BuildingPanel;
        public GameObject BuildingMap;
        public FastBuildButton FastBuild;
        public UILabel Text;

        public string Building;
        public string SelectBuilding;
        public string QuickBuild;
        public GameObject Hand;
        public Transform Target;
        private Vector2 _last;
        private Vector2 _total;

        public GameObject BuildBar;
        public GameObject BuildHand;
        public string MoveBuild;

        public Vector3 Position = new Vector3(-5f, 3f, -5f);
        public float Radius = 4f;

        private BuildingInstance _instance;
        private bool _finished;

        public override void Play()
        {
            base.Play();
            Main.SetActiveRecursively(true);
            BuildingButton.SetActiveRecursively(true);
            Hand.SetActiveRecursively(false);
            Player.StartCoroutine(CheckFinish());
        }

        /// <summary>
        /// Runs three phases: open the building panel and then the map, drag the building target,
        /// then start a build and wait for it to complete. Each phase logs its own enter and finish
        /// events under a separate step name.
        /// </summary>
        IEnumerator CheckFinish()
        {
            Guide.stepName = "FastBuilding-Select";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);

            Player.transform.position = Position;
            // Installs a static filter, so only the building named by Building passes. PlayGame
            // sets the filter back to null.
            BuildingManager.Limit = Limit;
            Manager.OnStart += OnBuildingStart;
            BuildingBlock.EnableBuild = false;
            // Polls the panel's active flag each frame instead of subscribing to an event, so any
            // way of opening the panel moves the step on.
            while (!BuildingPanel.active)
            {
                yield return new WaitForEndOfFrame();
            }
            Text.text = SelectBuilding;
            Manager.OnFinish += OnBuildingFinish;
            Circle.SetActiveRecursively(true);

            while (!BuildingMap.active)
            {
                yield return new WaitForEndOfFrame();
            }

            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);

            Guide.stepName = "FastBuilding-Move";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            BuildBar.SetActiveRecursively(false);
            BuildHand.SetActiveRecursively(false);
            // The half-second pause comes before Target's position is sampled, so the first
            // movement check starts from where the target sits after the pause.
            yield return new WaitForSeconds(.5f);
            _last.x = Target.position.x;
            _last.y = Target.position.z;
            Hand.SetActiveRecursively(true);
            Text.text = MoveBuild;
            while (true)
            {
                
                // Same per-axis sum as the other movement checks, with a threshold of 4. Example:
                // dragging 3 units along x and 3 along z gives (3, 3), about 4.24, which passes.
                _total.x += Mathf.Abs(Target.position.x - _last.x);
                _total.y += Mathf.Abs(Target.position.z - _last.y);
                _last.x = Target.position.x;
                _last.y = Target.position.z;
                if (_total.magnitude > 4)
                {
                    Hand.SetActiveRecursively(false);
                    break;
                }

                yield return null;
            }

            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);

            Guide.stepName = "FastBuilding-Build";
            Platform.LogEventWithParam("EnterGuideStep", "name", Guide.stepName);
            BuildBar.SetActiveRecursively(true);
            BuildHand.SetActiveRecursively(true);
            FastBuild.Free = true;
            Text.text = QuickBuild;
            // Waits for OnBuildingStart to supply the instance the player created. The camera loop
            // and MoveToBuilidng both need that instance.
            while (_instance == null)
            {
                yield return new WaitForEndOfFrame();
            }

            Player.MoveToBuilidng(_instance);
            while (true)
            {
                Camera.LookAt(_instance.Bounds.center);
                if (_finished)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);
            FastBuild.Free = false;
            Platform.LogEventWithParam("FinishGuideStep", "name", Guide.stepName);
            yield return new WaitForSeconds(2f);
            this.Finish();
        }

        /// <summary>
        /// Predicate installed as BuildingManager.Limit. It accepts only the building named by
        /// Building.
        /// </summary>
        bool Limit(BuildingInfo info)
        {
            return info.BuildingName == this.Building;
        }

        /// <summary>
        /// Keeps the most recently started building. CheckFinish reads it only once it is no longer
        /// null.
        /// </summary>
        void OnBuildingStart(BuildingInstance buildingInstance)
        {
            _instance = buildingInstance;
        }

        void OnBuildingFinish(BuildingInstance buildingInstance)
        {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
        }

        public override void Finish()
        {
            BuildingButton.SetActiveRecursively(false);
            base.Finish();
        }
    }

    /// <summary>
    /// Assigned in the inspector. Start plays them in this order through PlayTasks.
    /// </summary>
    public LookAroundTask LookAround;
    public MoveTask Move;
    public PlaceRemoveBlockTask PlaceRemoveBlock;
    public FinishBuildingTask FinishBuild;
    public QuickFinishTask QuickFinish;
    public FastBuildingTask FastBuilding;

    /// <summary>
    /// Clears Pref.DontSave before writing FinishGuide. It restores the selector, building filter
    /// and build switch to their unrestricted values, then shows the loading panel and starts the
    /// level load.
    /// </summary>
    public void PlayGame()
    {
        Pref.DontSave = false;
        CubeSelector.EnableClick = true;
        CubeSelector.EnableHold = true;
        CubeSelector.FixedPosition = false;
        BuildingManager.Limit = null;
        BuildingBlock.EnableBuild = true;
        Pref.SetInt("FinishGuide", 1);
        LoadingPanel.SetActiveRecursively(true);
        StartCoroutine(this.Loading());
    }

    public GameObject LoadingPanel;
    public UIProgressBar Bar;
    private AsyncOperation _op;

    /// <summary>
    /// _skip is still true unless ShowFinal has run, so leaving through PlayGame before the last
    /// task completes logs a skip along with the step name last entered. Tutorial_Complete is
    /// logged in both cases.
    /// </summary>
    IEnumerator Loading()
    {
        if (_skip)
        {
            Platform.LogOnce("Tutorial_Skip");
            Platform.LogEventWithParam("Tutorial_Skip_StepName", "name", Guide.stepName);
        }
        Platform.LogOnce("Tutorial_Complete");
        var levelName = "game";
        _op = Application.LoadLevelAsync(levelName);
        yield return _op;
    }

    /// <summary>
    /// Maps load progress onto the upper part of the bar. Example: progress 0.5 gives 0.34 + 0.33 =
    /// 0.67, and progress 1.0 gives a full bar.
    /// </summary>
    void Update()
    {
        if (_op != null && Bar != null && !_op.isDone)
        {
            Bar.value = 0.34f + 0.66f * _op.progress;
        }
    }

    public GameObject Skip;
    public GameObject Final;
    /// <summary>
    /// Starts true, and ShowFinal is the only place that clears it.
    /// </summary>
    private bool _skip = true;

    /// <summary>
    /// Plays the tasks strictly one after another. Each task's Play is called only after the
    /// previous task reports Finished, checked at the end of every frame. ShowFinal runs once all
    /// have finished.
    /// </summary>
    IEnumerator PlayTasks(float delay, params GuideTask[] tasks)
    {
        yield return new WaitForSeconds(delay);
        foreach (var task in tasks)
        {
            task.Play();
            while (task.State != GuideTask.TaskState.Finished)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        ShowFinal();
    }

    /// <summary>
    /// Marks the run as completed for Loading, then swaps the skip control for the final screen.
    /// </summary>
    void ShowFinal()
    {
        _skip = false;
        Final.SetActiveRecursively(true);
        Skip.SetActiveRecursively(false);
    }

	/// <summary>
	/// FirstEnter is written while DontSave is still false, and only on the first launch, which
	/// also schedules a full-screen ad one second later. DontSave is set to true before the task
	/// chain starts, and PlayGame sets it back to false.
	/// </summary>
	void Start () {
        Welcome.First = false;
        Pref.DontSave = false;
	    if (Pref.GetInt("FirstEnter", 0) == 0)
	    {
            Pref.SetInt("FirstEnter", 1);
            StartCoroutine(ShowAdDelay(1.0f));
	    }
        CubeSelector.EnableClick = false;
        CubeSelector.EnableHold = false;
        // Input starts locked: no click, no hold, fixed position. PlaceRemoveBlock enables click
        // and clears FixedPosition for its step, so the selector follows the view to the target.
        CubeSelector.FixedPosition = true;
        Pref.DontSave = true;
        Platform.LogOnce("Tutorial_Start");
        // The short delay lets the scene settle before LookAround shows its first hint.
        StartCoroutine(PlayTasks(0.6f, LookAround, Move, PlaceRemoveBlock, FinishBuild, QuickFinish, FastBuilding));
	}

    /// <summary>
    /// ShowFullAd is a delegate and may be null, so nothing is shown unless the platform layer has
    /// assigned it.
    /// </summary>
    IEnumerator ShowAdDelay(float time)
    {
        yield return new WaitForSeconds(time);
        if (Platform.ShowFullAd != null)
        {
            Platform.ShowFullAd();
        }
    }
}
