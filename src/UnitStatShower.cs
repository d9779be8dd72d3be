/*
 * Fills a unit information panel from stats every frame, so the labels follow any change to the
 * unit while it is shown. It writes name, health, armor, speed, timing, range and the weapon's
 * damage against three armor types, then shows or hides the splash, enemy level and special state
 * sections based on the weapon and rank, filling each section only when it is visible.
 */
using UnityEngine;

public class UnitStatShower : MonoBehaviour {

	public UnitStats stats;
	public UILabel name;
	public UILabel description;
	
	public UI2DSprite unitIcon;
	public UI2DSprite unitBackground;
	
	public UILabel armorType;
	public UILabel armor;
	
	public UILabel speed;
	public UILabel time;
	public UILabel distance;
	
	public UILabel powerArmorNone;
	public UILabel powerArmorMedium;
	public UILabel powerArmorHeavy;
	
	public GameObject splash;
	public UILabel splashSize;
	
	public GameObject enemyLevelTitle;
	public UILabel enemyLevel;
	
	public GameObject statHolder;
	public UILabel statName;
	public UILabel speedModifier;
	public UILabel armorModifier;
	public UILabel weaponPowerModifier;
	public UILabel weaponDistanceModifier;
	
	public UILabel health;
	
	// Use this for initialization
	public void Start () {
		// Calling Update here fills the panel on the first frame, before the regular Update runs.
		Update();
	}
	
	// Update is called once per frame
	public void Update () {
		name.text = stats.name;
		description.text = stats.description;
		unitBackground.sprite2D = stats.photoImage;
		
		// Both values are rounded, so 12.6 of 50 health reads "13/50".
		health.text = "" + Mathf.RoundToInt(stats.getHealth()) + "/" + Mathf.RoundToInt(stats.getMaxHealth());
		
		armorType.text = stats.armorType.ToString();
		// Armor, speed, distance and damage are floored rather than rounded, so 7.9 shows as 7.
		armor.text = "" + Mathf.FloorToInt(stats.getArmor());
		
		unitIcon.sprite2D = stats.mapIcon;
		
		speed.text = "" + Mathf.FloorToInt(stats.getSpeed()) + " km/h";
		// The value shown is 60 divided by getTime and floored; a time of 0.75 shows 80.
		time.text = "" + Mathf.FloorToInt(60f / stats.getTime());
		distance.text = "" + Mathf.FloorToInt(stats.getDistance());
		
		// A fresh damage holder is built each frame, and its damageBoost is applied to all three
		// damage figures below so they compare on the same terms.
		var damageHolder = stats.generateDamageHolder();
		powerArmorNone.text = "" + Mathf.FloorToInt(stats.weapon.GetDamage(UnitStats.ArmorType.NONE, 0f, damageHolder.damageBoost));
		powerArmorMedium.text = "" + Mathf.FloorToInt(stats.weapon.GetDamage(UnitStats.ArmorType.MEDIUM, 0f, damageHolder.damageBoost));
		powerArmorHeavy.text = "" + Mathf.FloorToInt(stats.weapon.GetDamage(UnitStats.ArmorType.HEAVY, 0f, damageHolder.damageBoost));
		if(stats.weapon.splash){
			splash.SetActive(true);
			splashSize.gameObject.SetActive(true);
			splashSize.text = "" + stats.weapon.splashRadius;	
		}
		else{
			splash.SetActive(false);
			splashSize.gameObject.SetActive(false);
		}
		
		// The enemy level appears only when creepLevelUp is set and rank is above zero; rank 0
		// hides both title and value.
		if(stats.creepLevelUp && stats.rank > 0){
			enemyLevelTitle.SetActive(true);
			enemyLevel.gameObject.SetActive(true);
			enemyLevel.text = "" + stats.rank;
		}
		else{
			enemyLevelTitle.SetActive(false);
			enemyLevel.gameObject.SetActive(false);
		}
		
		// The section needs special state stats that have a non-empty name; each modifier is taken
		// at the unit's current rank and formatted as a percentage.
		if(stats.weapon.specialStateStats!= null && !string.IsNullOrEmpty(stats.weapon.specialStateStats.name)){
			statHolder.SetActive(true);
			statName.text = stats.weapon.specialStateStats.name;
			speedModifier.text = "" + stats.weapon.specialStateStats.GetSpeedModifier(stats.rank).ToPercentString();
			armorModifier.text = "" + stats.weapon.specialStateStats.GetArmorModifier(stats.rank).ToPercentString();
			weaponPowerModifier.text = "" + stats.weapon.specialStateStats.GetPowerModifier(stats.rank).ToPercentString();
			weaponDistanceModifier.text = "" + stats.weapon.specialStateStats.GetDistanceModifier(stats.rank).ToPercentString();
		}
		else{
			statHolder.SetActive(false);
			// The name label is still set while its holder is hidden.
			statName.text = ConstText.DEFENCE_NONE;
		}
	}
}
