/*
 * Holds building-type sprites, the icon and progress templates, both production panels and the
 * unit lists, all assigned by LevelScene.
 */
using UnityEngine;

public class PopupUiHolder : MonoBehaviour
{
    /// <summary>
    /// Child names the progress templates must use. LevelScene.ProgressPrefab creates children with
    /// exactly these names.
    /// </summary>
    public const string CHILD_LABEL_NAME = "Label";
    public const string CHILD_PROGRESS_NAME = "Progress";

    public Sprite buildingWarehouse;
    public Sprite buildingLiving;
    public Sprite buildingFactory;
    public Sprite buildingMainBase;
    public Sprite buildingBarracks;
    public Sprite buildingDepo;

    public GameObject buildingSpecialInfoPrefab;
    public GameObject actionProgressPrefab;
    public GameObject actionCaptureProgressPrefab;
    public GameObject productionInfantryUi;
    public GameObject productionVehicleUi;

    public AllUnitsHolder allUnitsHolder;
}
