/*
 * Runs one player's robot-building mode: it reads the scene's part allowances and builder bounds,
 * fills that player's part tray, and turns mouse and gamepad input into placing, deleting,
 * recolouring and rotating parts on a frozen robot. The player's slot comes from index, which
 * selects this builder's robot, camera, GUI manager and gamepad from the Global arrays. Edits go
 * through AddPart and DeletePart, and both first push a text snapshot of the robot onto undoStates
 * so that Undo can reload it. Part availability is the limit from partQuantities minus the tally
 * kept in usedPartQuantities. Play ends building: it starts the robot and every Entity, points the
 * camera at the robot and deactivates the builder.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Builder : MonoBehaviour
{
    /// <summary>
    /// Registers this builder with the part selector in Awake, so the back reference is set before
    /// any Start coroutine can select a part.
    /// </summary>
    void Awake()
    {
        partSelector.builder = this;
    }

    /// <summary>
    /// Player slot, used as the index into Global.cameraControls, Global.guiManagers, Global.xInput
    /// and the robot lookup; coop data also reads per-player bounds and part lists by it.
    /// </summary>
    public int index;

    private Robot robot;
    /// <summary>
    /// Set by Play and cleared by Edit; while true, Update does nothing and Close does not save the
    /// robot.
    /// </summary>
    private bool isPlaying;

    /// <summary>
    /// Part chosen in the tray for mouse placement; Part.Name.None means no part is armed, and a
    /// short left click then selects a part instead of placing one.
    /// </summary>
    private Part.Name currentPartName;
    private Orientation currentOrientation;

    // used to determine if the mouse down click
    // was from a drag of the camera.
    private bool wasMouseButtonDown1;

    /// <summary>
    /// Time of the last left-button press, so that a release within 0.25 seconds counts as a click
    /// on a part.
    /// </summary>
    private float mouseWentDownTime;

    public enum InputMode { Touch, Gamepad };
    /// <summary>
    /// Touch mode follows the mouse; Gamepad mode uses the camera position as the cursor and shows
    /// the camera's grid selector.
    /// </summary>
    public InputMode inputMode;

    /// <summary>
    /// Tests whether the previewed part at the hovered connector would overlap; placement is
    /// refused while it reports overlap.
    /// </summary>
    public PartPlacementTester partPlacementTester;
    /// <summary>
    /// Separate tester used only by CoRotatePart, so that a rotation check does not disturb the
    /// placement preview.
    /// </summary>
    public PartPlacementTester rotationPartPlacementTester;

    private bool hadJoyInput;

    private Vector3 lastMousePosition;
    
    /// <summary>
    /// The part selected before the current one; GetHoverOverConnector prefers that part's
    /// connectors when several are under the cursor.
    /// </summary>
    private Part lastSelectedPart;

    /// <summary>
    /// Lets a builder other than player 0 react to the mouse as well.
    /// </summary>
    public bool canUseMouseOverride;

    /// <summary>
    /// Allowed count per part name for this scene; a name missing from the list is unavailable, and
    /// GetPartsLimit treats it as 50.
    /// </summary>
    public List<PartQuantity> partQuantities;

    public BuilderBounds builderBounds;
    public ConnectorIndicator connectorIndicator;
    public PartSelector partSelector;

    private Part selectedPart;
    private Part hoverPart;
    private Part lastHoverPart;

    public Transform builderArrow;

    private int partButtonNumber;

    /// <summary>
    /// Stack of robot snapshots, with the newest at the end; each edit pushes the state from before
    /// the change, and Undo pops one.
    /// </summary>
    private List<UndoState> undoStates = new List<UndoState>();

    /// <summary>
    /// Part placed with the A button, changed by stepping the tray with the D-pad.
    /// </summary>
    private Part.Name gamepadPartName = Part.Name.Girder4x1;

    /// <summary>
    /// Running tally of parts placed; undo and ClearUsedPartQuantities empty it.
    /// </summary>
    private List<PartQuantity> usedPartQuantities = new List<PartQuantity>();

    IEnumerator Start()
    {
        // Stores the arrow's resting position before the frames are skipped.
        builderArrowStartPosition = builderArrow.localPosition;
        // Waits two frames before using the robot, so that the robot and camera objects have
        // finished their own setup.
        yield return 0;
        yield return 0;

    	// reset builder
        robot = Global.GetRobotByIndex(index);
        // Moves the builder, and so its bounds and arrow, onto the robot and matches its facing.
        transform.position = robot.transform.position;
        transform.rotation = robot.transform.rotation;

        Global.cameraControls[index].SetYaw(transform.eulerAngles.y);
        Global.cameraControls[index].transform.position = robot.transform.position;

        Global.cameraControls[index].FocusOn(robot.transform, Vector3.zero);

        // Keeps the robot from moving while it is edited.
        robot.Freeze();

        yield return 0;

        // Allowances are rebuilt on every Start; the challenge, battle, sandbox and coop lists for
        // the scene are appended one after another, so more than one source can add entries.
        partQuantities.Clear();

        var challengeData = Global.database.GetChallengeDataBySceneName(Application.loadedLevelName);

        if (challengeData != null)
        {
            // overridebounds
            if (challengeData.builderBounds != Vector3.zero || challengeData.builderBoundsCenter != Vector3.zero)
            {
                builderBounds.SetBounds(challengeData.builderBounds, challengeData.builderBoundsCenter);
            }

            foreach (var partQuantity in challengeData.partQuantities)
            {
                partQuantities.Add(partQuantity);
            }
        }

        var battleData = Global.database.GetBattleDataBySceneName(Application.loadedLevelName);

        if (battleData != null)
        {
            foreach (var partQuantity in battleData.partQuantities)
            {
                partQuantities.Add(partQuantity);
            }
        }

        var sandboxData = Global.database.GetCurrentSandboxData();

        if (sandboxData != null)
        {
            foreach (var partQuantity in sandboxData.partQuantities)
            {
                partQuantities.Add(partQuantity);
            }
        }

        var coopData = Global.database.GetCoopDataBySceneName(Application.loadedLevelName);

        if (coopData != null)
        {
            // Coop scenes keep one bounds entry per player, and a player with no entry keeps the
            // default bounds.
            if (coopData.builderBoundsDatas.Length > index)
            {
                var builderBoundsData = coopData.builderBoundsDatas[index];

                if (builderBoundsData.bounds != Vector3.zero || builderBoundsData.center != Vector3.zero)
                {
                    builderBounds.SetBounds(builderBoundsData.bounds, builderBoundsData.center);
                }
            }

            // Coop part lists exist only for players 0 and 1; any other index gets no coop parts.
            if (index == 0)
            {
                foreach (var partQuantity in coopData.partQuantities1)
                {
                    partQuantities.Add(partQuantity);
                }
            }
            else if (index == 1)
            {
                foreach (var partQuantity in coopData.partQuantities2)
                {
                    partQuantities.Add(partQuantity);
                }
            }
        }

        // With no allowance from any source, every part name from 1 up to Max that has a prefab is
        // allowed 50 times; starting at 1 skips the first enum value.
        if (partQuantities.Count == 0)
        {
            for (int i = 1; i < (int)Part.Name.Max; ++i)
            {
                var partPrefab = Global.GetPartPrefabByName((Part.Name)i);

                if (partPrefab != null)
                {
                    partQuantities.Add(new PartQuantity((Part.Name)i, 50));
                }
            }
        }

        var partTray = Global.guiManagers[index].partTray;

        // Clears the tray and adds one button per allowance entry in list order, then shows the
        // current page.
        partTray.Clear();

        foreach (var partQuantity in partQuantities)
        {
            partTray.AddPart(partQuantity.partName);
        }

        partTray.ApplyCurrentPage();

        yield return 0;

        // The undo stack begins with a single snapshot of the starting robot, taken after the
        // robot has been loaded.
        ClearUndoStates();
        SaveUndoState();
        SelectDefaultPart();

        SetInputMode(InputMode.Touch);
    }

    /// <summary>
    /// In battle scenes the core is selected with the camera zoom and part buttons; elsewhere it is
    /// selected quietly without either.
    /// </summary>
    public void SelectDefaultPart()
    {
        if (Global.scene.type == Scene.Type.Battle)
        {
            SelectPart(robot.GetCorePart());
        }
        else
        {
            SelectPart(robot.GetCorePart(), false, false);
        }
    }
    public void ZoomIn()
    {
        SelectPart(robot.GetCorePart());
    }
    /// <summary>
    /// Shows or hides the builder and all of its child objects, the bounds and arrow among them.
    /// </summary>
    public void Toggle(bool on)
    {
        gameObject.SetActiveRecursively(on);
    }

    /// <summary>
    /// Returns the numeric part type from the prefab, or -1 with a warning when the name has no
    /// prefab.
    /// </summary>
    private int GetTypeInt(Part.Name partName)
    {
        Part partPrefab = Global.GetPartPrefabByName(partName);

        if (partPrefab != null)
        {
            return (int)partPrefab.type;
        }

        Debug.LogWarning("Could not get TypeInt, prefab for part: " + partName + " not found.");
        return -1;
    }

    private int ComparePartNames(Part.Name x, Part.Name y)
    {
        int xTypeInt = GetTypeInt(x);
        int yTypeInt = GetTypeInt(y);

        return xTypeInt - yTypeInt;
    }

    /// <summary>
    /// Saves the robot only while building; once Play has run, nothing is saved.
    /// </summary>
    public void Close()
    {
        if (!isPlaying)
        {
            robot.SaveForLevelType();
        }
    }

    /// <summary>
    /// Returns the first matching allowance, or 50 when the name is not listed; a limit of zero or
    /// less is read by AddPart as no limit.
    /// </summary>
    public int GetPartsLimit(Part.Name partName)
    {
        foreach(PartQuantity partQuantity in partQuantities)
        {
            if (partQuantity.partName == partName)
            {
                return partQuantity.quantity;
            }
        }

        return 50;
    }

    /// <summary>
    /// The core is always available; any other name must appear in the allowance list, whatever its
    /// count.
    /// </summary>
    public bool IsPartAvailable(Part.Name partName)
    {
        if (partName == Part.Name.Core)
            return true;

        foreach(var partQuantity in partQuantities)
        {
            if (partQuantity.partName == partName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Worked case: limit 3 with 3 used gives 0 left, and AddPart refuses; limit 0 gives a negative
    /// result, but AddPart lets it through as unlimited.
    /// </summary>
    public int GetPartsLeft(Part.Name partName)
    {
        return GetPartsLimit(partName) - GetPartsUsed(partName);
    }

    public int GetPartsUsed(Part.Name partName)
    {
        foreach(PartQuantity partQuantity in usedPartQuantities)
        {
            if (partQuantity.partName == partName)
            {
                return partQuantity.quantity;
            }
        }

        return 0;
    }

    /// <summary>
    /// Changes the used tally by add; refresh controls whether the tray counts and highlights are
    /// redrawn right away.
    /// </summary>
    public void ChangePartUsed(Part.Name partName, int add, bool refresh = true)
    {
        foreach(PartQuantity partQuantity in usedPartQuantities)
        {
            if (partQuantity.partName == partName)
            {
                partQuantity.quantity += add;
            }
        }

        // add new
        var newPartQuantity = new PartQuantity(partName, add);

        usedPartQuantities.Add(newPartQuantity);

        if (refresh)
        {
            RefreshUsedParts();
        }
    }

    public void RefreshUsedParts()
    {
        Global.guiManagers[index].partTray.UpdateQuantities();
        Global.guiManagers[index].partTray.RefreshHighlights();
    }

    /// <summary>
    /// Re-reads the robot, switches the GUI and camera to builder mode, and selects the part
    /// nearest the top of the builder bounds.
    /// </summary>
    public void StartBuild()
    {
    	robot = Global.GetRobotByIndex(index);

        Global.guiManagers[index].SetMenuGroup(MenuGroupName.Builder);
        Global.cameraControls[index].state = CameraControl.State.Builder;

        // The point is the bounds centre height plus half the bounds height, up the builder's
        // local axis; for example, a height of 4 and a centre of 1 gives 3 units up, turned into
        // world space.
        Vector3 startPoint = transform.TransformPoint((builderBounds.bounds.y / 2.0f + builderBounds.center.y) * Vector3.up);
        
        Part part = robot.GetPartNearPoint(startPoint);

        if (part != null)
        {
            CameraZoomForPart(part);

            SelectPart(part);
        }
    }

    public Part.Name GetCurrentPartName()
    {
        return currentPartName;
    }

    /// <summary>
    /// Choosing the part that is already armed disarms it by setting None; the tray highlight
    /// always follows the result.
    /// </summary>
    public void SetCurrentPartName(Part.Name partName)
    {
        // selecting current part will deselct it
        if (currentPartName == partName)
        {
            currentPartName = Part.Name.None;
        }
        else
        {
            currentPartName = partName;
        }

        var partTray = Global.guiManagers[index].GetComponentInChildren<PartTray>();
        partTray.RefreshHighlights(currentPartName);
    }

    private void ClearUndoStates()
    {
        undoStates.Clear();
    }

    public void AddUndoState(string data)
    {
        undoStates.Add(new UndoState(data));
    }

    private void SaveUndoState()
    {
        undoStates.Add(new UndoState(robot.SaveToString()));
    }

    /// <summary>
    /// Pops the newest snapshot and rebuilds the robot from it; with an empty stack nothing
    /// happens. The used tally is emptied and the selection dropped before the reload, so no
    /// reference to a replaced part stays behind.
    /// </summary>
    private void LoadUndoState()
    {
        if (undoStates.Count > 0)
        {
            usedPartQuantities.Clear();

            SelectPart(null);
            robot.LoadFromString(undoStates[undoStates.Count - 1].data);
            // Freezes the robot again, because the rebuilt robot must stay still like the one it
            // replaces.
            robot.Freeze();

            undoStates.RemoveAt(undoStates.Count - 1);
        }
    }

    private void SetAllPartColors(int i)
    {
        Part[] parts = robot.GetComponentsInChildren<Part>();

        foreach (Part part in parts)
        {
            SetPartColor(part, i);
        }
    }

    private void SetAllPartTypeColors(Part selectedPart, int i)
    {
        if (selectedPart != null)
        {
            Part[] parts = robot.GetComponentsInChildren<Part>();

            foreach (Part part in parts)
            {
                if (selectedPart.type == part.type)
                {
                    SetPartColor(part, i);
                }
            }
        }
    }

    /// <summary>
    /// Recolours the selected part and its directly connected parts of the same type; connected
    /// parts of other types keep their colour.
    /// </summary>
    public void SetSelectedPartColor(int colorIndex)
    {
        if (selectedPart != null)
        {
            SetPartColor(selectedPart, colorIndex);

            var connectedParts = selectedPart.GetConnectedParts();
            foreach(var part in connectedParts)
            {
                if (part.type == selectedPart.type)
                {
                    SetPartColor(part, colorIndex);
                }
            }
        }
    }

    /// <summary>
    /// Sets the part's colour on the robot and mirrors the index in the GUI colour button when one
    /// exists.
    /// </summary>
    private void SetPartColor(Part part, int colorIndex)
    {
        if (part != null) {
            robot.SetPartColorFromIndex(part, colorIndex);

            var buttonColor = Global.guiManagers[index].GetComponentInChildren<ButtonColor>();

            if (buttonColor != null)
            {
                buttonColor.SetColorIndex(colorIndex);
            }
        }
    }

    /// <summary>
    /// Looks for connector colliders within 0.1 units of the camera position, which is the gamepad
    /// cursor. A connector of the previously selected part wins; otherwise the first hit is
    /// returned, or null when nothing is near.
    /// </summary>
    private Connector GetHoverOverConnector()
    {
        int connectorLayerMask = 1 << LayerMask.NameToLayer("Connector");

        Collider[] hitColliders = Physics.OverlapSphere(Global.cameraControls[index].transform.position, 0.1f, connectorLayerMask);

        if (lastSelectedPart != null)
        {
            foreach(Collider collider in hitColliders)
            {
                var connector = collider.GetComponent<Connector>();
                // The connector's collider sits two levels below its Part, so the grandparent
                // holds the Part component.
                var connectorPart = connector.transform.parent.parent.GetComponent<Part>();

                if (connectorPart == lastSelectedPart)
                {
                    return connector;
                }
            }
        }

        foreach(Collider collider in hitColliders)
        {
            var connector = collider.GetComponent<Connector>();

            return connector;
        }

        return null;
    }

    /// <summary>
    /// True when any collider on the Part layer lies within 0.01 units of the position.
    /// </summary>
    public bool IsPartAt(Vector3 position)
    {
        int partLayerMask = 1 << LayerMask.NameToLayer("Part");

        Collider[] hitColliders = Physics.OverlapSphere(position, 0.01f, partLayerMask);

        return (hitColliders != null && hitColliders.Length > 0);
    }

    /// <summary>
    /// Gamepad placement happens only when the cursor is not inside an existing part and a
    /// connector is in reach; the selection is then refreshed from the camera.
    /// </summary>
    private void AddPartTest()
    {
        if (!IsPartAt(Global.cameraControls[index].transform.position))
        {
            Connector connector = GetHoverOverConnector();

            if (connector != null)
            {
                AddPart(gamepadPartName, connector);

                RefreshPartSelectionFromCamera();
            }
        }
    }

    /// <summary>
    /// In Gamepad mode, a part under the cursor is selected and the connector indicator is hidden;
    /// otherwise the placement preview moves to the nearest connector, and the selection becomes
    /// null.
    /// </summary>
    public void RefreshPartSelectionFromCamera()
    {
        if (inputMode == InputMode.Gamepad)
        {
            Connector connector = GetHoverOverConnector();

            connectorIndicator.SelectConnector(connector);

            Part partOnCenter = robot.GetPartOverlappingPoint(Global.cameraControls[index].transform.position, 0.1f);

            if (partOnCenter != null)
            {
                connectorIndicator.SelectConnector(null);
            }
            else if (connector != null)
            {
                partPlacementTester.Set(gamepadPartName, connector);
            }

            SelectPart(partOnCenter, false);
        }
    }

    private Vector3 builderArrowStartPosition;

    /// <summary>
    /// Reads this player's gamepad only while the builder menu is showing; every button is checked
    /// in the same frame, so several actions can happen together.
    /// </summary>
    private void UpdateXInput()
    {
        var menuGroup = Global.guiManagers[index].GetCurrentMenuGroupName();

        if (menuGroup == MenuGroupName.Builder)
        {
            if (inputMode == InputMode.Gamepad)
            {
                RefreshPartSelectionFromCamera();
            }
            // Bumpers rotate the selected part by 45 degrees in either direction.
            if (Global.xInput[index].GetButtonDown(XInput.Button.BumperLeft))
            {
                RotatePart(-45.0f);
            }
            if (Global.xInput[index].GetButtonDown(XInput.Button.BumperRight))
            {
                RotatePart(45.0f);
            }
            if (Global.xInput[index].GetButtonDown(XInput.Button.B))
            {
                DeletePart();
            }
            if (Global.xInput[index].GetButtonDown(XInput.Button.A))
            {
                Debug.LogWarning("AddPartTest");
                AddPartTest();
            }
            if (Global.xInput[index].GetButtonDown(XInput.Button.Back))
            {
				Undo();
            }
            if (Global.xInput[index].GetButtonDown(XInput.Button.Start))
            {
                // Start tells the scene this player is ready to play.
                Global.scene.ReadyToPlay(index);
            }

            // Colour steps up and wraps from 9 to 0, and stepping down wraps from 0 to 9. Each
            // change saves an undo snapshot first.
            if (Global.xInput[index].GetButtonDown(XInput.Button.Y) && selectedPart != null)
            {
                SaveUndoState();

                int globalColorIndex = selectedPart.colorIndex;

                globalColorIndex++;

                if (globalColorIndex >= 10)
                {
                    globalColorIndex = 0;
                }

                SetSelectedPartColor(globalColorIndex);
            }

            if (Global.xInput[index].GetButtonDown(XInput.Button.X) && selectedPart != null)
            {
                SaveUndoState();

                int globalColorIndex = selectedPart.colorIndex;

                globalColorIndex--;

                if (globalColorIndex < 0)
                {
                    globalColorIndex = 9;
                }

                SetSelectedPartColor(globalColorIndex);
            }

            // D-pad left and right step through the tray and arm the new part for the A button.
            if (Global.xInput[index].GetDPadDown(XInput.DPad.Left))
            {
                gamepadPartName = Global.guiManagers[index].partTray.SelectPrevPart();
            }

            if (Global.xInput[index].GetDPadDown(XInput.DPad.Right))
            {
                gamepadPartName = Global.guiManagers[index].partTray.SelectNextPart();
            }
        }
    }

    /// <summary>
    /// Player 0 always uses the mouse; other players need the override.
    /// </summary>
    private bool CanUseMouse()
    {
        return (canUseMouseOverride || index == 0);
    }

    /// <summary>
    /// Stores the mode and switches the camera grid selector; entering Gamepad mode also moves the
    /// camera to builder angles.
    /// </summary>
    private void SetInputMode(InputMode inputMode)
    {
        this.inputMode = inputMode;
        switch(inputMode)
        {
        case InputMode.Touch:
            Global.cameraControls[index].ToggleGridSelector(false);
            break;
        case InputMode.Gamepad:
            Global.cameraControls[index].TransitionToBuilderAngles();
            Global.cameraControls[index].ToggleGridSelector(true);
            break;
        }
    }

    void Update()
    {
        // Runs only while building, with a camera in builder state and the builder menu open.
        if (!isPlaying && Global.cameraControls != null && Global.cameraControls[index] != null && Global.cameraControls[index].state == CameraControl.State.Builder && Global.guiManagers[0].GetCurrentMenuGroupName() == MenuGroupName.Builder)
        {
            // Bobs the arrow along the robot's forward axis around half the bounds depth; sin(2t)
            // times 0.25 gives a swing of ±0.25 units with a period of about 3.14 seconds.
            builderArrow.localPosition = robot.transform.forward * builderBounds.bounds.z * 0.5f +
                robot.transform.forward * Mathf.Sin(Time.time * 2.0f) * 0.25f;

            // A left click switches to Touch mode, and any stick movement switches to Gamepad
            // mode.
            if (Input.GetMouseButtonDown(0))
            {
                SetInputMode(InputMode.Touch);
            }
            if (Global.xInput[index].leftStick != Vector2.zero || Global.xInput[index].rightStick != Vector2.zero)
            {
                if (inputMode != InputMode.Gamepad)
                {
                    SetInputMode(InputMode.Gamepad);
                }
            }

            UpdateXInput();

            connectorIndicator.SetOverlapping(partPlacementTester.IsOverlapping());

            // While the pointer is over the GUI, the rest of the mouse handling is skipped; a
            // release there disarms the chosen part.
            if (Global.guiManagers[index].GetGUIGameObjectAtMousePosition(Input.mousePosition) != null)
            {
                // ignore mouse is over gui
                if (Input.GetMouseButtonUp(0))
                {
                    SetCurrentPartName(Part.Name.None);
                }
                return;
            }

            // Connector hovering is refreshed only when the pointer has moved since the last
            // frame.
            if (CanUseMouse() && lastMousePosition != Input.mousePosition)
            {
                MouseSelectConnector();
            }

            lastMousePosition = Input.mousePosition;

            // Holding the right button marks the press as a camera drag, and the next left release
            // then neither places nor selects.
            if (Input.GetMouseButton(1))
            {
                wasMouseButtonDown1 = true;
            }

            if (Input.GetMouseButtonDown(0)) mouseWentDownTime = Time.time;
            if (Input.GetMouseButtonUp(0))
            {
                if (!wasMouseButtonDown1)
                {
                    // With a part armed, a release places it at the selected connector unless the
                    // preview overlaps; an overlap or the lack of a connector disarms the part and
                    // hides the indicator.
                    if (currentPartName != Part.Name.None)
                    {
                        if (!partPlacementTester.IsOverlapping())
                        {
                            if (Connector.selectedConnector != null)
                            {
                                Part newPart = AddPart(currentPartName, Connector.selectedConnector, true, partPlacementTester.extraRotation);

                                // The part stays armed when AddPart refuses, for example when none
                                // are left.
                                if (newPart != null)
                                {
                                    SetCurrentPartName(Part.Name.None);
                                }
                            }
                            else
                            {
                                SetCurrentPartName(Part.Name.None);
                                connectorIndicator.SelectConnector(null);
                            }
                        }
                        else
                        {
                            SetCurrentPartName(Part.Name.None);
                            connectorIndicator.SelectConnector(null);
                        }
                    }
                    else if (currentPartName == Part.Name.None && Time.time - mouseWentDownTime < 0.25f)
                    {
                        Part partClicked = MouseSelectPart();

                        if (partClicked != null)
                        {
                            SelectPart(partClicked, false);
                            CameraFocusForPart(partClicked);
                        }
                    }
                }

                // The drag flag lasts until the next left release, whether or not it blocked an
                // action.
                wasMouseButtonDown1 = false;
            }

            if (selectedPart != null && Input.GetKeyDown(KeyCode.Backspace))
            {
                DeletePart();
            }
        }
    }

    /// <summary>
    /// Rotation step in degrees; 8 steps make a full turn.
    /// </summary>
    public const float rotationAngle = 45.0f;
    public const int numRotations = 8;

    /// <summary>
    /// Seconds of delay for each connection step in the deletion cascade.
    /// </summary>
    private const float deletePartTimeOffset = 0.25f;
    /// <summary>
    /// Destroys every part for which GetStepsToPart toward rootPart returns -1 or more, deepest
    /// first: a part's delay is (maxSteps - its steps) * 0.25. With maxSteps 2, a part 2 steps away
    /// dies at once, one step away at 0.25 s, none away at 0.5 s, and the root at 0.75 s. Returns
    /// maxSteps.
    /// </summary>
    private int DeletePartTree(Part rootPart)
    {
        int maxSteps = 0;

        List<Part> parts = new List<Part>();

        foreach (var part in robot.GetComponentsInChildren<Part>())
        {
            int steps = part.GetStepsToPart(rootPart);

            if (steps > -1)
            {
                if (steps > maxSteps)
                {
                    maxSteps = steps;
                }

                parts.Add(part);
            }
        }

        foreach(var part in parts)
        {
            // delay based on parts steps
            part.Die((maxSteps) * deletePartTimeOffset - part.GetStepsToPart(rootPart) * deletePartTimeOffset);
        }

        rootPart.Die((maxSteps) * deletePartTimeOffset + deletePartTimeOffset);

        return maxSteps;
    }

	public Part GetSelectedPart()
	{
		return selectedPart;
	}

    /// <summary>
    /// Only editable parts are deleted; a snapshot is saved and the selection dropped before the
    /// tree is destroyed.
    /// </summary>
    private void DeletePart(Part part)
    {
        if (part != null && part.canEdit)
        {
            SaveUndoState();

            selectedPart = null;
            partSelector.SelectPart(null);

            DeletePartTree(part);
        }
    }

    /// <summary>
    /// Adds a part when some are left or the limit is zero or less. The part is placed along the
    /// connector's up axis at the prefab's connect distance, aimed by its connect orientation,
    /// parented to the robot and turned by extraRotation. Returns the new part, or null with a
    /// warning.
    /// </summary>
    private Part AddPart(Part.Name partName, Connector connector, bool doCameraZoom = false, float extraRotation = 0)
    {
        if (GetPartsLeft(partName) > 0 || GetPartsLimit(partName) <= 0)
        {
            Part partPrefab = Global.GetPartPrefabByName(partName);

            if (partPrefab != null)
            {
                Vector3 up = connector.transform.up;
                // The connector's own part is read here, so the new part can inherit its colour
                // when both share a type.
                Vector3 position = connector.transform.position + up * partPrefab.connectData.distance;

                Part part = connector.GetPart();

                // The overlap check reads the placement tester's current state, not the computed
                // position.
                if (!partPlacementTester.IsOverlapping())
                {
                    connectorIndicator.SelectConnector(null);

                    Debug.LogWarning("Creating part...." + partName);

                    // The snapshot is taken after every check has passed, so a refused placement
                    // leaves the undo stack unchanged.
                    SaveUndoState();

                    GameObject partGo = ((Part)Instantiate(partPrefab, position, Quaternion.identity)).gameObject;

                    // Prefabs connecting by Up point their up axis along the connector; those
                    // connecting by Right point their right axis along it instead.
                    switch (partPrefab.connectData.orientation)
                    {
                        case Orientation.Up:
                            partGo.transform.up = connector.transform.up;
                            break;
                        case Orientation.Right:
                            partGo.transform.right = connector.transform.up;
                            break;
                    }

                    partGo.GetComponent<Part>().id = robot.GetNextPartID();

                    Spark spark = (Spark)Instantiate(Global.prefabs.spark, connector.transform.position, Quaternion.identity);
                    spark.transform.up = connector.transform.up;

                    partGo.transform.parent = robot.transform;

                    // The extra turn is about the part's own up axis at its position, after
                    // parenting and orientation, so it spins the part in place on the connector.
                    if (extraRotation != 0) {
                        partGo.transform.RotateAround(partGo.transform.position, partGo.transform.up, extraRotation);
                    }

                    // Frozen like the rest of the robot, and its pose stored as its origin.
                    partGo.GetComponent<Part>().Freeze();
                    partGo.GetComponent<Part>().SaveOrigin();

                    // The pitch of each sound is random, between 0.75 and 1.75.
                    Global.sfx.Play("buildAddPart", partGo.transform.position, 1f, 0.75f + UnityEngine.Random.Range(0f, 1f));
                    Global.sfx.Play("buildAddPartB", partGo.transform.position, 1f, 0.75f + UnityEngine.Random.Range(0f, 1f));

                    int colorIndex = partGo.GetComponent<Part>().colorIndex;

                    if (part != null && part.type == partGo.GetComponent<Part>().type)
                    {
                        colorIndex = part.colorIndex;
                    }
                    SetPartColor(partGo.GetComponent<Part>(), colorIndex);

                    // Links the part to its connector before the tally is updated and the part is
                    // selected without a zoom.
                    partGo.GetComponent<Part>().SetConnectTo(connector);

                    ChangePartUsed(partName, 1);

                    Global.guiManagers[index].partTray.UpdateQuantities();

                    // Parts may react to being added through OnAddPart; a part without a handler
                    // causes no error.
                    partGo.SendMessage("OnAddPart", null, SendMessageOptions.DontRequireReceiver);

                    SelectPart(partGo.GetComponent<Part>(), false);

                    if (doCameraZoom)
                    {
                        CameraZoomForPart(partGo.GetComponent<Part>());
                    }

                    partGo.GetComponent<Part>().BuildEffect();

                    return partGo.GetComponent<Part>();
                }
                else
                {
                    Debug.LogWarning("Could not add part. Overlapping.");
                }
            }
            else
            {
                Debug.LogWarning("Could not add part. Could not find prefab.");
            }
        }
        else
        {
            Debug.LogWarning("Could not add part. Not enough parts left. Name: " + partName + " left: " + GetPartsLeft(partName));
        }

        return null;
    }

    /// <summary>
    /// Detaches the bounds from the builder and activates them, so they stay visible when the
    /// builder is switched off.
    /// </summary>
    public void PrepareBuilderBoundsEffect()
    {
        builderBounds.transform.parent = null;
        builderBounds.gameObject.SetActiveRecursively(true);
    }

    public void DoBuilderBoundsEffect()
    {
        Global.sfx.Play("play", Vector3.zero, 1f, 1f);

        builderBounds.transform.parent = null;
        builderBounds.gameObject.SetActiveRecursively(true);
        builderBounds.Play();
    }

    /// <summary>
    /// Order matters: the bounds effect detaches the bounds before Toggle(false) at the end
    /// deactivates the builder, and the selection and indicator are cleared while the builder is
    /// still active.
    /// </summary>
    public void Play()
    {
        DoBuilderBoundsEffect();

        Global.guiManagers[index].SetMenuGroup(MenuGroupName.InGame);

        isPlaying = true;

        robot.Play();

        Global.cameraControls[index].state = CameraControl.State.Play;
        Global.cameraControls[index].FollowRobot(robot);

        SelectPart(null);
        connectorIndicator.SelectConnector(null);

        // Every Entity in the scene starts playing, not only those tied to this player.
        var entities = (Entity[])FindObjectsOfType(typeof(Entity));

        foreach (var entity in entities)
        {
            entity.Play();
        }

        var challengeData = Global.database.GetChallengeDataBySceneName(Application.loadedLevelName);

        if (challengeData != null)
        {
            Global.cameraControls[index].SetCameraView(challengeData.cameraView);
            Global.cameraControls[index].cameraFacingType = challengeData.cameraFacingType;

            // A zero overrideZoom keeps the camera's current zoom.
            if (challengeData.overrideZoom != 0)
            {
                Global.cameraControls[index].Zoom(challengeData.overrideZoom, 0.5f);
            }
        }

      	Global.timer.state = Timer.State.CountUp;
      	Global.timer.Reset();

        Toggle(false);
    }

    /// <summary>
    /// Undoes the Play switches for the robot and camera and refocuses on the robot; the builder
    /// menu and active state are not restored here.
    /// </summary>
    private void Edit()
    {
        isPlaying = false;

        robot.Edit();

        Global.cameraControls[index].state = CameraControl.State.Builder;
        Global.cameraControls[index].followingRobot = null;
        Global.cameraControls[index].FocusOn(robot.transform, Vector3.zero);
    }

    /// <summary>
    /// Raycasts from the mouse through this player's camera onto the Part layer and returns the
    /// Part above the hit collider, or null.
    /// </summary>
    private Part MouseSelectPart()
    {
        int partLayerMask = 1 << LayerMask.NameToLayer("Part");

        Ray ray = Global.cameraControls[index].camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, partLayerMask))
        {
            return GetPartIn(hitInfo.collider.transform);
        }

        return null;
    }

    /// <summary>
    /// Raycasts onto the ConnectorSelect layer, whose collider is a child of its Connector. The
    /// global selection stays set only while a part is armed, and then the indicator shows it; the
    /// placement tester follows the hovered connector either way.
    /// </summary>
    private void MouseSelectConnector()
    {
        int connectorSelectLayerMask = 1 << LayerMask.NameToLayer("ConnectorSelect");

        Ray ray = Global.cameraControls[index].camera.ScreenPointToRay(Input.mousePosition);

        RaycastHit hitInfo;

        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, connectorSelectLayerMask))
        {
            Connector connector = hitInfo.collider.transform.parent.GetComponent<Connector>();
            Connector.SelectConnector(connector);

            if (currentPartName != Part.Name.None)
                connectorIndicator.SelectConnector(connector);
            else
                Connector.SelectConnector(null);

            partPlacementTester.Set(currentPartName, connector);
        }
        else
        {
            Connector.SelectConnector(null);
            connectorIndicator.SelectConnector(null);
        }
    }

    /// <summary>
    /// Records the previous part only when the selection changes, so reselecting the same part
    /// keeps lastSelectedPart.
    /// </summary>
    public void SelectPart(Part part, bool cameraZoom = true, bool togglePartButtons = true)
    {
        if (selectedPart != part)
        {
            lastSelectedPart = selectedPart;
        }

        selectedPart = part;

        partSelector.SelectPart(part);

        if (selectedPart != null)
        {
            var buttonColor = Global.guiManagers[index].GetComponentInChildren<ButtonColor>();

            if (buttonColor != null)
            {
                buttonColor.SetColorIndex(selectedPart.colorIndex);
            }
        }

        // Zoom and part buttons are on by default; a null part turns the part buttons off and is
        // not zoomed to.
        if (cameraZoom)
        {
            CameraZoomForPart(part);
        }

        if (togglePartButtons)
        {
            TogglePartButtons(part != null);
        }
    }

    private void TogglePartButtons(bool on)
    {
        Global.guiManagers[index].menuBuilder.TogglePartButtons(on);
    }

    /// <summary>
    /// Refocuses the camera on the part's centre offset while keeping the current zoom.
    /// </summary>
    private void CameraFocusForPart(Part part)
    {
        if (part != null)
        {
            Global.sfx.Play("cameraZoomToPart", part.transform.position, 1f, 1f);

            Global.cameraControls[index].FocusOn(part.transform, part.centerOffset);
        }
    }

    /// <summary>
    /// Like CameraFocusForPart, but also zooms by -2.5 over 0.5 seconds.
    /// </summary>
    private void CameraZoomForPart(Part part)
    {
        if (part != null)
        {
            Global.sfx.Play("cameraZoomToPart", part.transform.position, 1f, 1f);

            Global.cameraControls[index].FocusOn(part.transform, part.centerOffset);
            Global.cameraControls[index].Zoom(-2.5f, 0.5f);
        }
    }

    /// <summary>
    /// Walks up from the transform until a Part component is found, or returns null at the root.
    /// </summary>
    private Part GetPartIn(Transform transform)
    {
        Part part = transform.gameObject.GetComponent<Part>();

        if (part != null)
        {
            return part;
        }
        else if (transform.parent != null)
        {
            return GetPartIn(transform.parent);
        }
        return null;
    }

    private void StartPartButtons()
    {
        partButtonNumber = 0;
    }

    private void PartButton(Part.Name partName)
    {
        if (GUI.Button(new Rect(Screen.width - 100, Screen.height * 0.25f + partButtonNumber * 25, 100, 25), "" + partName + ((currentPartName == partName) ? "***" : "")))
        {
            SetCurrentPartName(partName);
        }
        partButtonNumber++;
    }

    /// <summary>
    /// Saves a snapshot first, so that Undo can bring back the robot from before the reset.
    /// </summary>
    public void Reset()
    {
        SaveUndoState();

        SelectPart(null);
        robot.Reset();

        SelectDefaultPart();

        Global.guiManagers[index].partTray.UpdateQuantities();
    }

    public void ClearUsedPartQuantities()
    {
        usedPartQuantities.Clear();
    }

    /// <summary>
    /// After reloading, the gamepad selection is rebuilt from the camera position; in Touch mode
    /// that step does nothing.
    /// </summary>
    public void Undo()
    {
        LoadUndoState();
        RefreshPartSelectionFromCamera();
    }

    public void UnselectPart()
    {
    	SelectPart(null);
    }

    /// <summary>
    /// Deletes the selected part, then clears the selection again without a zoom.
    /// </summary>
    public void DeletePart()
    {
        DeletePart(selectedPart);
        SelectPart(null, false);
    }
    
    /// <summary>
    /// Arms the selected editable part's name for placement without touching the tray highlight.
    /// </summary>
    public void ClonePart()
    {
        if (selectedPart != null && selectedPart.canEdit)
        {
            currentPartName = selectedPart.name;
        }
    }

    /// <summary>
    /// Only the core, or a part with nothing connected to it, can rotate; the turn itself runs as a
    /// coroutine.
    /// </summary>
    public void RotatePart(float angle = 45.0f)
    {
        if (selectedPart != null && selectedPart.canEdit)
        {
            if (selectedPart.type == Part.Type.Core || !robot.IsAnyPartConnectedTo(selectedPart))
            {
                StartCoroutine(CoRotatePart(selectedPart, angle));
            }
        }
    }

    private bool isRotatingPart = false;

    /// <summary>
    /// Tries successive multiples of the step angle (angle, 2*angle, ... up to numRotations steps)
    /// until the tester reports no overlap, so one press can skip past blocked orientations. With
    /// angle 45 and 8 steps the last try is a full 360, back to the starting rotation. The
    /// isRotatingPart flag makes any press that arrives while a test is running do nothing instead
    /// of starting a second test. The part selected at the press is the one tested and turned,
    /// even when the selection changes while the test waits.
    /// </summary>
    private IEnumerator CoRotatePart(Part selectedPart, float angle)
    {
        if (!isRotatingPart) {

            isRotatingPart = true;

            // The rotation tester ignores collisions with the part itself, so the part never
            // counts as overlapping its own new pose.
            rotationPartPlacementTester.IgnoreCollisions(selectedPart.gameObject, true);

            // only have to do this once; the core hangs from no connector, so it is tested where
            // it stands
            rotationPartPlacementTester.Set(selectedPart.name, selectedPart.connectTo != null ? selectedPart.connectTo : selectedPart.GetConnectorByID(0));
            if (selectedPart.connectTo == null) rotationPartPlacementTester.transform.position = selectedPart.transform.position;

            int i=0;

            do {

                i++;

                Debug.LogWarning("testing c: " + i);
                rotationPartPlacementTester.SetOrientation(selectedPart.transform.rotation, selectedPart.GetOriginalAxis(), angle * i);

                // Each try waits a frame after posing the tester and another after opening it, so
                // that overlap results are in before IsOverlapping is read.
                yield return 0;

                rotationPartPlacementTester.state = PartPlacementTester.State.Open;

                yield return 0;

            } while (rotationPartPlacementTester.IsOverlapping() && i < numRotations);

            // When every try up to 8 steps overlaps, the part keeps its rotation.
            if (!rotationPartPlacementTester.IsOverlapping())
            {
				// The core's connected parts are parented to it for the turn so they rotate with
				// it, and are unparented afterwards.
				if (selectedPart.type == Part.Type.Core)
				{
					selectedPart.ParentConnectedParts();
				}

				var axis = selectedPart.GetOriginalAxis();

				// Rotates about the part's original axis through its own position, by the first
				// step count that fitted; for example, with 45 degrees and two blocked tries, the
				// turn is 135 degrees.
				selectedPart.transform.RotateAround(selectedPart.transform.position, axis, angle * i);

				if (selectedPart.type == Part.Type.Core)
				{
					selectedPart.UnParentChildParts();
				}

				// Reselect
				partSelector.SelectPart(selectedPart);
			}

            // Turns the collision exemption back off and clears the busy flag, so the next press
            // can rotate again.
            rotationPartPlacementTester.IgnoreCollisions(selectedPart.gameObject, false);

            isRotatingPart = false;

        }
    }
}
