/*
 * Fills the building selection panels with this building's data. Awake caches the sibling
 * BuildingState and BuildingSpecialType and finds every label and icon by child name under the
 * scene UI holder. Selecting shows one of two panels. The unexplored panel shows recruits,
 * materials and enemies sorted into words. The explored panel shows the name and defence.
 * OnExplored swaps from one panel to the other during a selection. While the building is explored
 * and selected, Update redraws the income widgets each frame from BuildingSpecialType's rates and
 * remaining amount.
 */
using UnityEngine;

public class BuildingInfoDisplayer : MonoBehaviour
{
	/// <summary>
	/// Sibling components that supply the values shown. Both are fetched in Awake, so every other
	/// method needs Awake to have run first.
	/// </summary>
	BuildingState buildingState;
	BuildingSpecialType buildingSpecialType;
	/// <summary>
	/// When non-empty, this replaces the type-based name everywhere GetBuildingName is used. That
	/// includes the floating icon built by BuildingSpecialType.
	/// </summary>
	public string customName;

	/// <summary>
	/// Widgets of the panel for a building not yet explored. They are resolved once in Awake by
	/// child name, so a renamed child makes FindChild return null and the chained call throws.
	/// </summary>
	GameObject unexploredSelection;
	UILabel unexploredObjectName;
	UILabel unexploredObjectPeopleAmount;
	UILabel unexploredObjectMaterialsAmount;
	GameObject unexploredObjectEnemiesIcon;
	UILabel unexploredObjectEnemiesAmount;

	/// <summary>
	/// Widgets of the panel for an explored building. UpdateIncome drives the four income widgets
	/// every frame; PopulateExploredUi does not touch them.
	/// </summary>
	GameObject exploredSelection;
	UILabel exploredObjectName;
	UILabel exploredObjectDefence;
	UI2DSprite exploredObjectIncomeMaterialIcon;
	UI2DSprite exploredObjectIncomePeopleIcon;
	UILabel exploredObjectIncome;
	UILabel exploredObjectTotal;

	/// <summary>
	/// Set by OnSelect and OnDeselect. Update reads BuildingState's own selected flag instead, so
	/// this field does not control the income refresh.
	/// </summary>
	public bool selected;

	void Awake()
	{
		buildingState = GetComponent<BuildingState>();
		buildingSpecialType = GetComponent<BuildingSpecialType>();

		// The panels are found by name in the scene and are not created per building, so whichever
		// building fills them last decides what they show.
		var uiHolder = GameObject.Find(Consts.NAME_UI_HOLDER);
		unexploredSelection = uiHolder.transform.FindChild("UIHolder").FindChild(Consts.NAME_BUILDING_UNEXPLORED_SELECTION_UI_HOLDER).gameObject;
		unexploredObjectName = unexploredSelection.transform.FindChild("ObjectName").gameObject.GetComponent<UILabel>();
		unexploredObjectPeopleAmount = unexploredSelection.transform.FindChild("ResourcesInfo").FindChild("HumanResourcesLabel").gameObject.GetComponent<UILabel>();
		unexploredObjectMaterialsAmount = unexploredSelection.transform.FindChild("ResourcesInfo").FindChild("MaterialResourcesLabel").gameObject.GetComponent<UILabel>();
		unexploredObjectEnemiesIcon = unexploredSelection.transform.FindChild("ResourcesInfo").FindChild("DangerIcon").gameObject;
		unexploredObjectEnemiesAmount = unexploredSelection.transform.FindChild("ResourcesInfo").FindChild("DangerlResourcesLabel").gameObject.GetComponent<UILabel>();

		exploredSelection = uiHolder.transform.FindChild("UIHolder").FindChild(Consts.NAME_BUILDING_EXPLORED_SELECTION_UI_HOLDER).gameObject;
		exploredObjectName = exploredSelection.transform.FindChild("ObjectName").GetComponent<UILabel>();
		exploredObjectDefence = exploredSelection.transform.FindChild("DefenceLabel").GetComponent<UILabel>();
		exploredObjectIncomeMaterialIcon = exploredSelection.transform.FindChild("ResourceIconMaterial").GetComponent<UI2DSprite>();
		exploredObjectIncomePeopleIcon = exploredSelection.transform.FindChild("ResourceIconPeople").GetComponent<UI2DSprite>();
		exploredObjectIncome = exploredSelection.transform.FindChild("ResourceLabelIncome").GetComponent<UILabel>();
		exploredObjectTotal = exploredSelection.transform.FindChild("ResourceLabelLeft").GetComponent<UILabel>();
	}

	/// <summary>
	/// Reached by message name rather than a direct call. It shows the panel that matches the
	/// current explored state and fills its text.
	/// </summary>
	void OnSelect()
	{
		selected = true;
		// The explored flag picks the panel on both select and deselect; a building explored while
		// selected is switched over by OnExplored.
		if (buildingState.explored)
		{
			exploredSelection.SetActive(true);
			PopulateExploredUi();
		}
		else
		{
			unexploredSelection.SetActive(true);
			PopulateUnexploredUi();
		}
	}

	/// <summary>
	/// Hides the panel chosen by the same explored flag. This stays consistent because OnExplored
	/// has already swapped the panels if the building was explored while selected.
	/// </summary>
	void OnDeselect()
	{
		selected = false;
		if (buildingState.explored)
		{
			exploredSelection.SetActive(false);

		}
		else
		{
			unexploredSelection.SetActive(false);
		}
	}

	/// <summary>
	/// Called by BuildingSpecialType.OnExplored only while the building is selected. It swaps the
	/// panels without going through OnSelect, so the selected field keeps its value.
	/// </summary>
	public void OnExplored()
	{
		unexploredSelection.SetActive(false);
		exploredSelection.SetActive(true);
		PopulateExploredUi();
	}

	/// <summary>
	/// Each count maps to a word through strict less-than thresholds, with the number appended in
	/// brackets; zero shows only the none word. For example, recruits equal to
	/// DEFAULT_RESOURCE_PEOPLE_TINY are not below it, so they fall through to the some word. A
	/// negative count is below every threshold and shows the tiny word with its negative number.
	/// </summary>
	void PopulateUnexploredUi()
	{
		unexploredObjectName.text = GetBuildingName(buildingSpecialType.type);
		if (buildingState.recruits == 0)
		{
			unexploredObjectPeopleAmount.text = ConstText.RESOURCES_NONE;
		}
		else if (buildingState.recruits < Consts.DEFAULT_RESOURCE_PEOPLE_TINY)
		{
			unexploredObjectPeopleAmount.text = string.Concat(ConstText.RESOURCES_TINY , " (", buildingState.recruits, ")");
		}
		else if (buildingState.recruits < Consts.DEFAULT_RESOURCE_PEOPLE_SOME)
		{
			unexploredObjectPeopleAmount.text = string.Concat(ConstText.RESOURCES_SOME , " (", buildingState.recruits, ")");
		}
		else if (buildingState.recruits < Consts.DEFAULT_RESOURCE_PEOPLE_LOTS)
		{
			unexploredObjectPeopleAmount.text = string.Concat(ConstText.RESOURCES_LOTS , " (", buildingState.recruits, ")");
		}
		else
		{
			unexploredObjectPeopleAmount.text = string.Concat(ConstText.RESOURCES_HUGE , " (", buildingState.recruits, ")");
		}

		if (buildingState.resources == 0)
		{
			unexploredObjectMaterialsAmount.text = ConstText.RESOURCES_NONE;
		}
		else if (buildingState.resources < Consts.DEFAULT_RESOURCE_MATERIAL_TINY)
		{
			unexploredObjectMaterialsAmount.text = string.Concat(ConstText.RESOURCES_TINY, " (", buildingState.resources, ")");
		}
		else if (buildingState.resources < Consts.DEFAULT_RESOURCE_MATERIAL_SOME)
		{
			unexploredObjectMaterialsAmount.text = string.Concat(ConstText.RESOURCES_SOME, " (", buildingState.resources, ")");
		}
		else if (buildingState.resources < Consts.DEFAULT_RESOURCE_MATERIAL_LOTS)
		{
			unexploredObjectMaterialsAmount.text = string.Concat(ConstText.RESOURCES_LOTS, " (", buildingState.resources, ")");
		}
		else
		{
			unexploredObjectMaterialsAmount.text = string.Concat(ConstText.RESOURCES_HUGE, " (", buildingState.resources, ")");
		}

		// With no enemies, the icon and its label are hidden together. Both are switched back on
		// before the text is set, so a later selection with enemies shows them again.
		if (buildingState.enemyCount == 0)
		{
			unexploredObjectEnemiesIcon.SetActive(false);
			unexploredObjectEnemiesAmount.gameObject.SetActive(false);
		}
		else
		{
			unexploredObjectEnemiesIcon.SetActive(true);
			unexploredObjectEnemiesAmount.gameObject.SetActive(true);
			if (buildingState.enemyCount < Consts.DEFAULT_RESOURCE_ENEMY_TINY)
			{
				unexploredObjectEnemiesAmount.text = string.Concat(ConstText.RESOURCES_TINY, " (", buildingState.enemyCount, ")");
			}
			else if (buildingState.enemyCount < Consts.DEFAULT_RESOURCE_ENEMY_SOME)
			{
				unexploredObjectEnemiesAmount.text = string.Concat(ConstText.RESOURCES_SOME, " (", buildingState.enemyCount, ")");
			}
			else if (buildingState.enemyCount < Consts.DEFAULT_RESOURCE_ENEMY_LOTS)
			{
				unexploredObjectEnemiesAmount.text = string.Concat(ConstText.RESOURCES_LOTS, " (", buildingState.enemyCount, ")");
			}
			else
			{
				unexploredObjectEnemiesAmount.text = string.Concat(ConstText.RESOURCES_HUGE, " (", buildingState.enemyCount, ")");
			}
		}
	}

	/// <summary>
	/// Only the name and defence are written here. The income widgets are left to UpdateIncome.
	/// </summary>
	void PopulateExploredUi()
	{
		exploredObjectName.text = GetBuildingName(buildingSpecialType.type);

		// Fixed thresholds of 7, 10 and 16 use strict less-than. Defence 6 reads poor (6), 7 reads
		// normal (7), 15 reads good (15) and 16 reads very good (16). Negative values land in the
		// poor branch.
		if (buildingState.defence == 0)
		{
			exploredObjectDefence.text = ConstText.DEFENCE_NONE;
		}
		else if (buildingState.defence < 7)
		{
			exploredObjectDefence.text = string.Concat(ConstText.DEFENCE_POOR, " (", buildingState.defence, ")");
		}
		else if (buildingState.defence < 10)
		{
			exploredObjectDefence.text = string.Concat(ConstText.DEFENCE_NORMAL, " (", buildingState.defence, ")");
		}
		else if (buildingState.defence < 16)
		{
			exploredObjectDefence.text = string.Concat(ConstText.DEFENCE_GOOD, " (", buildingState.defence, ")");
		}
		else
		{
			exploredObjectDefence.text = string.Concat(ConstText.DEFENCE_VERY_GOOD , " (", buildingState.defence, ")");
		}
	}

	/// <summary>
	/// Runs every frame while the building is explored and selected, since resourcesGained changes
	/// during production and the remaining total must follow it.
	/// </summary>
	void Update()
	{
		if (buildingState.explored && buildingState.selected)
		{
			UpdateIncome();
		}
	}

	void UpdateIncome()
	{
		// All four widgets are switched on first, and the branches below hide the ones that do not
		// apply. This way a widget hidden on an earlier frame returns when production resumes.
		exploredObjectIncomeMaterialIcon.gameObject.SetActive(true);
		exploredObjectIncomePeopleIcon.gameObject.SetActive(true);
		exploredObjectIncome.gameObject.SetActive(true);
		exploredObjectTotal.gameObject.SetActive(true);

		// Each flag needs a positive rate and a remaining amount that is not exactly zero.
		// Materials take precedence when both apply. With the default limit of -1 and nothing
		// gained, the remaining amount is -1, so an uncapped building still counts as producing.
		bool generatesMaterial = buildingSpecialType.materialsGainPm > 0 && !(buildingSpecialType.resourceLimit - buildingSpecialType.resourcesGained == 0);
		bool generatesPeople = buildingSpecialType.peopleGainPm > 0 &&!(buildingSpecialType.resourceLimit - buildingSpecialType.resourcesGained == 0);
		if (generatesMaterial)
		{
			exploredObjectIncomeMaterialIcon.gameObject.SetActive(true);
			exploredObjectIncomePeopleIcon.gameObject.SetActive(false);
			exploredObjectIncome.text = "+" + buildingSpecialType.materialsGainPm;
			// The remaining amount is rounded up: a limit of 100 with 37.4 gained gives 62.6,
			// shown as 63. A negative limit means no cap, so the total is hidden.
			exploredObjectTotal.text = "" + Mathf.CeilToInt(buildingSpecialType.resourceLimit - buildingSpecialType.resourcesGained);
			if (buildingSpecialType.resourceLimit < 0)
			{
				exploredObjectTotal.gameObject.SetActive(false);
			}
		}
		else if (generatesPeople)
		{
			exploredObjectIncomeMaterialIcon.gameObject.SetActive(false);
			exploredObjectIncomePeopleIcon.gameObject.SetActive(true);
			exploredObjectIncome.text = "+" + buildingSpecialType.peopleGainPm;
			exploredObjectTotal.text = "" + Mathf.CeilToInt(buildingSpecialType.resourceLimit - buildingSpecialType.resourcesGained);
			if (buildingSpecialType.resourceLimit < 0)
			{
				exploredObjectTotal.gameObject.SetActive(false);
			}
		}
		else
		{
			exploredObjectIncomeMaterialIcon.gameObject.SetActive(false);
			exploredObjectIncomePeopleIcon.gameObject.SetActive(false);
			exploredObjectIncome.gameObject.SetActive(false);
			exploredObjectTotal.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Used by both the panels and the floating icon. A custom name wins over the type, and any
	/// value not listed falls back to the simple building text.
	/// </summary>
	public string GetBuildingName(BuildingSpecialType.Type type)
	{
		if (!string.IsNullOrEmpty(customName))
		{
			return customName;
		}

		switch (type)
		{
			case BuildingSpecialType.Type.NONE: return ConstText.BUILDING_TYPE_SIMPLE ;
			case BuildingSpecialType.Type.CIV_WAREHOUSE: return ConstText.BUILDING_TYPE_WAREHOUSE;
			case BuildingSpecialType.Type.CIV_LIVING: return ConstText.BUILDING_TYPE_LIVING;
			case BuildingSpecialType.Type.CIV_FACTORY : return ConstText.BUILDING_TYPE_FACTORY;
			case BuildingSpecialType.Type.ALLY_MAIN : return ConstText.BUILDING_TYPE_MAIN;
			case BuildingSpecialType.Type.ALLY_BARRACKS : return ConstText.BUILDING_TYPE_BARRACKS;
			case BuildingSpecialType.Type.ALLY_DEPO : return ConstText.BUILDING_TYPE_DEPOT;
		}
		return ConstText.BUILDING_TYPE_SIMPLE;
	}
}
