/*
 * Drives the HTC Vive device through SRVLInputManager and its active part manager, with the same
 * steps the host uses. Each test starts the manager by adding the component to a new GameObject
 * and runs one frame per Frame call. Controller input is faked by pressing buttons on
 * SteamVR_Controller.Input(1) and Input(2), which the tests read as the left and right hands, pads
 * 1 and 2. Text written to Console.Error is captured so tests can check what was logged, and
 * assets come from a per-test config root that holds the rig bundle plus whatever bundles the test
 * writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using SRInputDeviceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using Valve.VR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the device as the host does, on a copy of the placeholder rig in a temporary
/// config root, and removes what it made afterwards: the device, the scene and the SteamVR
/// controllers are shared by all tests.
/// </summary>
public class DeviceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty temporary
    /// directory, which Dispose deletes with everything in it.
    /// </summary>
    readonly string m_configRoot = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter m_errors = new StringWriter();
    /// <summary>
    /// Kept so Dispose can restore the real error stream after the constructor redirects it to
    /// m_errors.
    /// </summary>
    readonly TextWriter m_stderr = Console.Error;
    readonly GameObject m_eventSystem = new GameObject("EventSystem");
    SRVLInputManager m_manager;

    public DeviceTests()
    {
        // Only the rig bundle is copied in. Tests add other bundles with WriteBundle, and the
        // missing-rig test deletes this copy.
        File.Copy(Path.Combine(Application.streamingAssetsPath, "[CameraRig].assetbundle"), Path.Combine(m_configRoot, "[CameraRig].assetbundle"));
        // Points resource loading at the temporary root. Dispose sets it back to
        // streamingAssetsPath.
        SRVLInputManager.ResFileManager.ConfigRootPath = m_configRoot;
        m_eventSystem.AddComponent<EventSystem>();
        Console.SetError(m_errors);
    }

    public void Dispose()
    {
        // m_manager is set only by Start, so a test that never starts the device, such as the
        // asset-bundle test, skips this teardown.
        if (m_manager != null)
        {
            Part<ISRDeviceMainInput>().Destroy(true);
            UnityEngine.Object.DestroyImmediate(m_manager.gameObject);
        }
        UnityEngine.Object.DestroyImmediate(m_eventSystem);
        // Releases every button on both controllers so that a press left by one test cannot show
        // up as a held key in the next.
        foreach (EVRButtonId button in Enum.GetValues(typeof(EVRButtonId)))
        {
            SteamVR_Controller.Input(1).SetPress(button, false);
            SteamVR_Controller.Input(2).SetPress(button, false);
        }
        Console.SetError(m_stderr);
        // The shock test sets a 0.1 s frame time. This puts back 1/90 s for later tests.
        Time.unscaledDeltaTime = 1f / 90f;
        SRVLInputManager.ResFileManager.ConfigRootPath = Application.streamingAssetsPath;
        Directory.Delete(m_configRoot, true);
    }

    void Start()
    {
        // Adding the component starts the device. The tests then reach its parts through the
        // static GetActiveDevicePartManager instead of through m_manager.
        m_manager = new GameObject("SRVLInputManager").AddComponent<SRVLInputManager>();
    }

    void Frame()
    {
        // SendMessage runs the manager's Update method, so each call counts as one frame for key
        // edges, models and haptics.
        m_manager.SendMessage("Update");
    }

    /// <summary>
    /// The text is written as the bundle's content under the given file name. Tests then look for
    /// GameObjects by the names they wrote, such as Hud, Wand and Pointer.
    /// </summary>
    void WriteBundle(string fileName, string text)
    {
        File.WriteAllText(Path.Combine(m_configRoot, fileName), text);
    }

    static T Part<T>()
    {
        return SRVLInputManager.GetActiveDevicePartManager().GetDevicePartByType<T>();
    }

    static ISRDeviceGamePad Pad(int id)
    {
        // Single throws if no pad, or more than one pad, has this ID, so a missing or duplicated
        // pad ID fails the test here.
        return SRVLInputManager.GetActiveDevicePartManager().GetDevicePartsByType<ISRDeviceGamePad>().Single(pad => pad.ID == id);
    }

    static Transform Eye()
    {
        // The eye camera sits four levels below the rig root. Several tests compare parents and
        // cameras against it.
        return GameObject.Find("[SRCameraRoot]").transform.Find("Rotater/Slider/Camera (head)/Camera (eye)");
    }

    /// <summary>
    /// Each axis is compared after rounding to 3 decimal places, so results of float rotations such
    /// as 0.99999 still equal 1.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }

    [Fact]
    public void Start_registers_the_device_parts_in_order()
    {
        Start();

        Assert.Equal("OpenVR", m_manager.device.VRSdkName);
        // Asking for object returns every registered part in registration order. The two
        // HtcVivePad entries are the pads with IDs 1 and 2.
        Assert.Equal(new[] { "HTCViveCamera", "HtcViveKeyCode", "SRCursor", "HtcVivePad", "HtcVivePad" },
            SRVLInputManager.GetActiveDevicePartManager().GetDevicePartsByType<object>().Select(part => part.GetType().Name));
        Assert.Equal(new[] { 1, 2 }, SRVLInputManager.GetActiveDevicePartManager().GetDevicePartsByType<ISRDeviceGamePad>().Select(pad => pad.ID));
        Assert.Same(Part<ISRDeviceMainInput>(), m_manager.device.deviceMainInput);
    }

    [Fact]
    public void Start_builds_the_rig_and_puts_the_camera_resource_under_the_eye()
    {
        // The camera bundle holds Hud with a Label child. The test expects Hud to be attached
        // under the eye at local position zero.
        WriteBundle("Camera.assetbundle", "Hud\nHud/Label");
        Start();

        GameObject root = GameObject.Find("[SRCameraRoot]");
        Assert.True(root.transform.Find("Rotater/Controller (left)").gameObject.activeSelf);
        Assert.True(root.transform.Find("Rotater/Controller (right)").gameObject.activeSelf);
        // The SteamVR_Render object is expected to be moved under the rig root.
        Assert.Same(root.transform, SteamVR_Render.instance.transform.parent);
        Transform hud = GameObject.Find("Hud").transform;
        Assert.Same(Eye(), hud.parent);
        Near(Vector3.zero, hud.localPosition);
    }

    [Fact]
    public void Start_without_the_rig_bundle_logs_an_error_and_builds_nothing()
    {
        // Without the copied rig bundle, Start must log the bundle's file name, and GetName must
        // then return false because no rig root exists.
        File.Delete(Path.Combine(m_configRoot, "[CameraRig].assetbundle"));
        Start();

        Assert.Contains("[CameraRig].assetbundle", m_errors.ToString());
        Assert.False(Part<ISRDeviceMainInput>().GetName(out string name));
    }

    [Fact]
    public void InitSDK_sets_up_the_eye_camera_and_its_raycasters()
    {
        Start();
        ISRDeviceMainInput camera = Part<ISRDeviceMainInput>();

        Assert.Same(Eye().gameObject, camera.CameraGameObject);
        Assert.Same(Eye().GetComponent<Camera>(), camera.CameraComponent);
        Assert.NotNull(Eye().GetComponent<SteamVR_Camera>());
        // The Ray raycaster holds Mouse and then Auto, in that order. RayInner holds only
        // CenterScreen, and the eye camera gets no Graphic raycaster.
        Assert.Equal(new[] { SRRaycastMethodMode.Mouse, SRRaycastMethodMode.Auto }, camera.Raycaster(SRRaycastMode.Ray).raycastMethodContainer);
        Assert.Equal(new[] { SRRaycastMethodMode.CenterScreen }, camera.Raycaster(SRRaycastMode.RayInner).raycastMethodContainer);
        Assert.True(camera.Raycaster(SRRaycastMode.Ray).enabled);
        Assert.Null(camera.Raycaster(SRRaycastMode.Graphic));
    }

    [Fact]
    public void Rig_transforms_move_turn_and_scale_the_rig()
    {
        Start();
        ISRDeviceMainInput camera = Part<ISRDeviceMainInput>();

        Assert.True(camera.GetName(out string name));
        Assert.Equal("[SRCameraRoot]", name);
        Assert.True(camera.SetRootPosition(new Vector3(1, 2, 3)));
        // Root set to (1,2,3) and then moved by (0,0,1) gives (1,2,4).
        Assert.True(camera.TranslateRoot(new Vector3(0, 0, 1)));
        Near(new Vector3(1, 2, 4), camera.GetRootPosition());
        // Rotator angles are Euler degrees. A 90° yaw turns the forward axis from +z to +x.
        Assert.True(camera.SetRotator(new Vector3(0, 90, 0)));
        Near(new Vector3(0, 90, 0), camera.GetVector3Rotator());
        Assert.True(camera.TranslateSlider(new Vector3(0, 0, 1), true));
        Near(new Vector3(0, 0, 1), camera.GetSlider(true));
        // The slider moved (0,0,1) in local space, which the 90° yaw turns into (1,0,0). Added to
        // the root at (1,2,4), that gives the world position (2,2,4), checked before the scale
        // changes.
        Near(new Vector3(2, 2, 4), camera.GetSlider());
        Near(new Vector3(1, 0, 0), camera.GetForwardDir());
        Assert.True(camera.SetScaler(new Vector3(2, 2, 2)));
        Near(new Vector3(2, 2, 2), camera.GetScaler());
        Assert.True(camera.LookAt(new Vector3(-9, 2, 4)));
        // The target (-9,2,4) lies along -x, both from the root and from the slider, so forward
        // becomes (-1,0,0). With +y up, right is then +z.
        Near(new Vector3(-1, 0, 0), camera.GetForwardDir());
        Near(new Vector3(0, 0, 1), camera.GetRightDir());
        Near(new Vector3(0, 1, 0), camera.GetUpDir());
    }

    [Fact]
    public void SetCamera_Show_Hide_and_stereo_settings_work_on_the_new_camera()
    {
        Start();
        ISRDeviceMainInput camera = Part<ISRDeviceMainInput>();
        GameObject rig = camera.Root;
        var other = new GameObject("Other");
        var lens = new GameObject("Lens");
        lens.transform.SetParent(other.transform);
        lens.AddComponent<Camera>();
        var answers = new List<bool>();

        // SetCamera hands each result to the callback, so a refused null and then an accepted
        // object give false, then true.
        Assert.False(camera.SetCamera(null, answers.Add));
        Assert.True(camera.SetCamera(other, answers.Add));
        Assert.Equal(new[] { false, true }, answers);
        Assert.Same(other, camera.Root);
        // The camera object becomes the child holding the Camera component, not the object passed
        // in.
        Assert.Same(lens, camera.CameraGameObject);
        Assert.True(camera.Hide());
        Assert.False(lens.activeSelf);
        Assert.True(camera.Show());
        Assert.True(lens.activeSelf);
        camera.SetStereoSeparation(0.05f);
        camera.SetStereoConvergence(3f);
        camera.SetStereoTargetEye(StereoTargetEyeMask.None);
        Assert.Equal(0.05f, lens.GetComponent<Camera>().stereoSeparation);
        Assert.Equal(3f, camera.GetStereoConvergence());
        Assert.Equal(StereoTargetEyeMask.None, camera.GetStereoTargetEye());
        // Stereo settings are expected to reach the new camera. Target eye None is expected to
        // turn StereoEnabled off.
        Assert.False(camera.StereoEnabled);
        UnityEngine.Object.DestroyImmediate(other);
        // The original rig was saved before SetCamera replaced Root, so both objects are destroyed
        // here by hand.
        UnityEngine.Object.DestroyImmediate(rig);
    }

    [Fact]
    public void Destroy_removes_the_rig_and_shuts_the_device_down()
    {
        Start();
        ISRDeviceMainInput camera = Part<ISRDeviceMainInput>();

        Assert.True(camera.Destroy());
        Assert.Null(GameObject.Find("[SRCameraRoot]"));
        Assert.Null(GameObject.Find("Controller (left)"));
        Assert.Null(HtcViveDevice.Instance.leftHandPos);
        Assert.Null(camera.Raycaster(SRRaycastMode.Ray));
        // A second Destroy returns false once the rig is already gone.
        Assert.False(camera.Destroy());
    }

    [Fact]
    public void Rig_setters_refuse_before_InitSDK_and_after_Destroy()
    {
        Start();
        // A keyed instance from the container never went through Start, so it stands for a camera
        // part before InitSDK.
        ISRDeviceMainInput unstarted = DependencyInjection.Container.ResolveKeyed<ISRDeviceMainInput>("HtcViveInput");
        ISRDeviceMainInput destroyed = Part<ISRDeviceMainInput>();
        destroyed.Destroy(true);

        // Each setter, and Show, must return false both on the unstarted part and on the destroyed
        // one.
        foreach (ISRDeviceMainInput camera in new[] { unstarted, destroyed })
        {
            Assert.False(camera.SetRootPosition(Vector3.one));
            Assert.False(camera.SetRotator(Vector3.one));
            Assert.False(camera.SetSlider(Vector3.one));
            Assert.False(camera.SetScaler(Vector3.one));
            Assert.False(camera.LookAt(Vector3.one));
            Assert.False(camera.Show());
        }
    }

    [Fact]
    public void CreateGamePad_calls_back_in_order_and_adds_each_raycaster_once()
    {
        Start();
        ISRRaycaster fromStart = Pad(1).Raycaster(SRRaycastMode.Ray);
        var calls = new List<string>();

        m_manager.device.CreateGamePad(id => calls.Add("pre " + id), id => calls.Add("after " + id));

        // For each pad, in ID order, the pre callback runs before the after callback.
        Assert.Equal(new[] { "pre 1", "after 1", "pre 2", "after 2" }, calls);
        foreach (int id in new[] { 1, 2 })
        {
            Assert.Same(Pad(id).gameobject, ((Component)Pad(id).Raycaster(SRRaycastMode.Ray)).gameObject);
            Assert.Empty(Pad(id).Raycaster(SRRaycastMode.Ray).raycastMethodContainer);
            Assert.Equal(new[] { SRRaycastMethodMode.Fixed }, Pad(id).Raycaster(SRRaycastMode.Graphic).raycastMethodContainer);
        }
        Assert.NotNull(fromStart);
        // CreateGamePad must keep the Ray raycaster made at Start rather than add a second one. It
        // sits on the pad's own object with no methods, while Graphic holds only Fixed.
        Assert.Same(fromStart, Pad(1).Raycaster(SRRaycastMode.Ray));
        Assert.Equal("Controller (right)", Pad(2).gameobject.name);
    }

    [Fact]
    public void A_destroyed_raycaster_is_dropped_and_built_again()
    {
        Start();
        ISRDeviceGamePad pad = Pad(1);
        ISRRaycaster graphic = pad.Raycaster(SRRaycastMode.Graphic);

        UnityEngine.Object.DestroyImmediate((Component)graphic);
        // Once its component is destroyed, the Graphic raycaster is reported as null, and
        // CheckRaycastExist must build a new one with the same Fixed method.
        Assert.Null(pad.Raycaster(SRRaycastMode.Graphic));
        pad.CheckRaycastExist();

        Assert.NotSame(graphic, pad.Raycaster(SRRaycastMode.Graphic));
        Assert.Equal(new[] { SRRaycastMethodMode.Fixed }, pad.Raycaster(SRRaycastMode.Graphic).raycastMethodContainer);
    }

    [Fact]
    public void Frame_update_gives_each_pad_its_model()
    {
        WriteBundle("GamePad1.assetbundle", "Wand");
        // Clears the private static part manager by reflection. Update on a keyed instance must
        // then return without throwing, because an exception would fail the test before Start
        // runs.
        typeof(SRVLInputManager).GetField("s_activeDevicePartManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        DependencyInjection.Container.ResolveKeyed<ISRDeviceInputBase>("HtcViveInput").Update();
        Start();
        Frame();

        Transform left = Pad(1).gameobject.transform;
        // After one frame, pad 1 has the Wand from GamePad1.assetbundle as its child, and its
        // default Model child is switched off.
        Assert.False(left.Find("Model").gameObject.activeSelf);
        Assert.Same(left, GameObject.Find("Wand").transform.parent);
        Pad(2).SetModelLocalPositon(new Vector3(0, 1, 0));
        Near(new Vector3(0, 1, 0), Pad(2).gameobject.transform.Find("Model").localPosition);
    }

    [Fact]
    public void Shock_pulses_once_a_frame_until_its_time_has_passed()
    {
        Start();
        Frame();
        Time.unscaledDeltaTime = 0.1f;
        SteamVR_Controller.Device device = SteamVR_Controller.Input(2);
        int before = device.hapticPulseCount;

        // The count is taken as a difference, so pulses before the shock do not count. With 0.1 s
        // frames, a 0.25 s shock must pulse on exactly 3 of the 6 frames.
        Pad(2).Shock(0.25f, 1000);
        for (int frame = 0; frame < 6; frame++)
        {
            Frame();
        }

        Assert.Equal(3, device.hapticPulseCount - before);
    }

    [Fact]
    public void GetCursor_loads_the_cursor_once_under_the_controller()
    {
        WriteBundle("Cursor.assetbundle", "Pointer");
        Start();
        var cursors = new List<GameObject>();

        Pad(1).GetCursor(cursors.Add);
        Pad(1).GetCursor(cursors.Add);

        Assert.Same(Pad(1).gameobject.transform, cursors[0].transform.parent);
        // A second GetCursor call returns the cursor already loaded instead of loading the bundle
        // again.
        Assert.Same(cursors[0], cursors[1]);
    }

    [Fact]
    public void ChangePadModel_swaps_the_model_and_the_pad_reports_its_pose()
    {
        Start();
        Frame();
        ISRDeviceGamePad pad = Pad(1);
        Part<ISRDeviceMainInput>().SetRootPosition(new Vector3(1, 2, 3));
        var model = new GameObject("Sword");
        model.SetActive(false);
        GameObject replaced = null;

        pad.ChangePadModel(model, previous => replaced = previous);
        ISRDeviceGamePad unread = DependencyInjection.Container.ResolveKeyed<ISRDeviceGamePad>("HtcViveInput");
        // A fresh keyed pad given ID 2 attaches the Shield under the started pad 2's object, so
        // ChangePadModel finds its target by ID.
        unread.ID = 2;
        var shield = new GameObject("Shield");
        unread.ChangePadModel(shield, previous => { });
        Assert.Same(Pad(2).gameobject.transform, shield.transform.parent);
        pad.SetModelLocalPositon(new Vector3(0, 0, 1));
        pad.SetModelLocalRotation(new Vector3(0, 90, 0));
        pad.SetModelLocalScate(new Vector3(2, 2, 2));

        Assert.Same(pad.gameobject.transform.Find("Model").gameObject, replaced);
        // The old Model child goes to the callback and is switched off. The new model, created
        // inactive, is switched on under the pad.
        Assert.False(replaced.activeSelf);
        Assert.True(model.activeSelf);
        Assert.Same(pad.gameobject.transform, model.transform.parent);
        // The pad sits at the root (1,2,3) with no rotation, so the model's local (0,0,1) lands at
        // (1,2,4). Its 90° yaw turns its forward axis to +x.
        Near(new Vector3(1, 2, 4), model.transform.position);
        Near(new Vector3(1, 0, 0), model.transform.forward);
        Near(new Vector3(2, 2, 2), model.transform.localScale);
        Near(new Vector3(1, 2, 3), pad.GetGamePadPosition().Value);
        // The model's rotation does not affect the pad's own pose: the pad's ray still points
        // along +z from (1,2,3).
        Near(new Vector3(0, 0, 1), pad.GetGamePadRay().Value.direction);
    }

    [Fact]
    public void Keys_go_down_stay_and_come_up_for_their_hand()
    {
        Start();
        ISRDeviceKeyCode keys = Part<ISRDeviceKeyCode>();
        // Axis1 on controller 1 is read as LeftTrigger.
        SteamVR_Controller.Input(1).SetPress(EVRButtonId.k_EButton_Axis1, true);

        Frame();
        Assert.True(keys.GetKeyDown(VLKeyCode.LeftTrigger) && keys.GetKeyDown("LeftTrigger") && keys.anyKeyDown);
        Assert.True(Pad(1).anyKeyDown);
        Assert.False(Pad(2).anyKeyDown);
        Frame();
        Assert.True(keys.GetKey(VLKeyCode.LeftTrigger) && keys.GetKey("LeftTrigger") && keys.anyKey);
        // On the second frame of holding, the key counts as held but no longer as down.
        Assert.False(keys.GetKeyDown(VLKeyCode.LeftTrigger) || keys.anyKeyDown || Pad(1).anyKeyDown);
        Assert.False(keys.GetKey(VLKeyCode.RightTrigger) || keys.GetKey(VLKeyCode.LeftGrip));
        SteamVR_Controller.Input(1).SetPress(EVRButtonId.k_EButton_Axis1, false);
        Frame();
        Assert.True(keys.GetKeyUp(VLKeyCode.LeftTrigger) && keys.GetKeyUp("LeftTrigger"));
        Assert.False(keys.GetKey(VLKeyCode.LeftTrigger) || keys.anyKey);
        Frame();
        // The up state lasts only the one frame after release.
        Assert.False(keys.GetKeyUp(VLKeyCode.LeftTrigger));

        // Axis0 on controller 2 is read as RightTouchpad, and it shows on pad 2 only.
        SteamVR_Controller.Input(2).SetPress(EVRButtonId.k_EButton_Axis0, true);
        Frame();
        Assert.True(keys.GetKeyDown(VLKeyCode.RightTouchpad) && Pad(2).anyKeyDown);
        Assert.False(Pad(1).anyKeyDown);
        Assert.Equal(1, m_manager.device.GetControllerIndex(Pad(1).gameobject.transform));
        Assert.Equal(2, m_manager.device.GetControllerIndex(Pad(2).gameobject.transform));
        // Transforms other than the two pad objects give -1.
        Assert.Equal(-1, m_manager.device.GetControllerIndex(Eye()));
    }

    [Fact]
    public void Key_names_answer_only_once_named_and_unknown_names_are_false()
    {
        Start();
        SteamVR_Controller.Input(1).SetPress(EVRButtonId.k_EButton_Grip, true);
        Frame();
        // A fresh keyed instance reports the grip pressed on the started device, so key state is
        // shared between instances.
        ISRDeviceKeyCode keys = DependencyInjection.Container.ResolveKeyed<ISRDeviceKeyCode>("HtcViveInput");

        Assert.True(keys.GetKey(VLKeyCode.LeftGrip));
        Assert.False(keys.GetKey("LeftGrip"));
        m_manager.device.unityKeyCodeSurpport = true;
        // Names answer only after unityKeyCodeSurpport is set. A name with no key, such as Jump,
        // stays false even then.
        Assert.True(keys.GetKey("LeftGrip"));
        Assert.False(keys.GetKey("Jump"));
    }

    [Fact]
    public void Asset_bundles_load_by_their_name_and_refuse_a_wrong_or_missing_file()
    {
        WriteBundle("ui.main.assetbundle", "ui.main");
        WriteBundle("ui.main.bundle", "ui.main");
        var loaded = new List<GameObject>();

        // These calls run without Start. Only the file ending in .assetbundle loads, so the
        // callback fires once, and the misnamed file and the missing file are each logged by name.
        HtcViveDevice.Instance.LoadAssetBundleByArc<GameObject>(m_configRoot, "ui.main.assetbundle", loaded.Add);
        HtcViveDevice.Instance.LoadAssetBundleByArc<GameObject>(m_configRoot, "ui.main.bundle", loaded.Add);
        HtcViveDevice.Instance.LoadAssetBundleByArc<GameObject>(m_configRoot, "absent.assetbundle", loaded.Add);

        Assert.Equal("ui.main", loaded.Single().name);
        Assert.Contains("ui.main.bundle", m_errors.ToString());
        Assert.Contains("absent.assetbundle", m_errors.ToString());
    }
}
