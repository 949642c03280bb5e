// The host's part, as Unity would play it from a scene: an EventSystem, the SRVLInputManager that
// starts the device, a few frames of Update, then what the framework now holds.
using System;
using SRInputDeviceLib;
using UnityEngine;
using UnityEngine.EventSystems;

new GameObject("EventSystem").AddComponent<EventSystem>();
SRVLInputManager manager = new GameObject("SRVLInputManager").AddComponent<SRVLInputManager>();
for (int frame = 0; frame < 3; frame++)
{
    manager.SendMessage("Update");
}

SRDevicePartManager parts = SRVLInputManager.GetActiveDevicePartManager();
ISRDeviceMainInput camera = parts.GetDevicePartByType<ISRDeviceMainInput>();
camera.GetName(out string rigName);
Console.WriteLine("VRSdkName: " + manager.device.VRSdkName);
Console.WriteLine("Rig: " + rigName);
Console.WriteLine("Camera: " + camera.CameraGameObject.name);
foreach (SRRaycastMode mode in Enum.GetValues(typeof(SRRaycastMode)))
{
    if (camera.Raycaster(mode) != null)
        Console.WriteLine("Camera raycaster: " + mode + " (" + string.Join(", ", camera.Raycaster(mode).raycastMethodContainer) + ")");
}
foreach (ISRDeviceGamePad pad in parts.GetDevicePartsByType<ISRDeviceGamePad>())
{
    Console.WriteLine("Pad " + pad.ID + ": " + pad.gameobject.name);
}
