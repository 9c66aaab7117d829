/*
 * Chooses which camera a billboard turns toward, picking the 2D menu camera, the 3D menu camera or
 * the quest map camera by cam_type. It then runs the base billboard calculation with that choice.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/AppliBillboard")]
public class AppliBillboard : Billboard
{
    public enum eCamera
    {
        // Bilboardターゲットとするカメラ
        Cam3D,
        Cam2D,
        QuestCamera,
    };

    public eCamera cam_type;

    public override void calcBillboard()
    {
        switch (cam_type)
        {
            case AppliBillboard.eCamera.Cam2D:
                cameraToLookAt = SceneBase.MenuCamera;
                break;
            case AppliBillboard.eCamera.Cam3D:
                cameraToLookAt = SceneBase.MenuCamera3D;
                break;
            case AppliBillboard.eCamera.QuestCamera:
                // Without a quest map, cameraToLookAt keeps its earlier value.
                if (QuestManager.QuestMap != null)
                {
                    cameraToLookAt = QuestManager.QuestMap.QuestMapCamera;
                }
                break;
        }
        base.calcBillboard();
    }
}
