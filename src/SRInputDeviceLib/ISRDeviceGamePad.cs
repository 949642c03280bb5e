/*
 * Declares the contract of one gamepad part: its ID and object, raycasters by mode, the model's
 * display and transform, Shock, and a position and ray that may be null.
 * SRDeviceInputBase.GetGamePad picks a pad by comparing its ID against the parts of this type in
 * the active part manager.
 */
using System;
using UnityEngine;

namespace SRInputDeviceLib
{
    public interface ISRDeviceGamePad
    {
        int ID { get; set; }
        GameObject gameobject { get; set; }
        bool anyKeyDown { get; }
        void GetCursor(Action<GameObject> callBack);
        /// <summary>
        /// The default argument means a call with no mode asks for the Ray raycaster.
        /// </summary>
        ISRRaycaster Raycaster(SRRaycastMode raycastType = SRRaycastMode.Ray);
        ISRRaycaster AddRaycaster(SRRaycastMode raycastType);
        void PlayAnimation(string strAni);
        void SetModelShow(bool bShow);
        int GetControlIndex(Transform target);
        void Process();
        bool Is3DDevice();
        bool Shock(float time, int strength);
        Vector3? GetGamePadPosition();
        Ray? GetGamePadRay();
        void ChangePadModel(GameObject abObject, Action<GameObject> callback);
        void SetModelLocalRotation(Vector3 rotation);
        void SetModelLocalScate(Vector3 scale);
        void SetModelLocalPositon(Vector3 pos);
        void Destroy();
        void CheckRaycastExist();
    }
}
