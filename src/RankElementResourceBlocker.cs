/*
 * Drives a rank-up button for a unit's stats. Each frame it enables the button only when the
 * materials in ResourcesManager cover the next price. It shows that price, or the max-rank text,
 * and updates the rank sprite. A click spends the price and raises the rank by one.
 */
using UnityEngine;

public class RankElementResourceBlocker : MonoBehaviour
{
    public UnitStats stats;
    public UI2DSprite sprite;
    public Sprite rank1;
    public Sprite rank2;
    public Sprite rank3;
    public Sprite rank4;
    public Sprite rank5;

    private ResourcesManager resourcesManager;

    private UIButton button;
    private UILabel value;
    // Use this for initialization
    void Awake()
    {
        // Needs a game object named Consts.NAME_GAME with a ResourcesManager, and a child called
        // Label on this object.
        resourcesManager = GameObject.Find(Consts.NAME_GAME).GetComponent<ResourcesManager>();
        button = GetComponent<UIButton>();
        value = transform.FindChild("Label").gameObject.GetComponent<UILabel>();
    }

    // Update is called once per frame
    void Update()
    {
        if(stats == null)
        {
            return;
        }
        if (stats.rank < Consts.MAX_RANK)
        {
            var price = CalculateMinerals();
            var resourceAvailable = resourcesManager.materials >= price;
            button.isEnabled = resourceAvailable;
            value.text = string.Empty + price;
            SetSprite();
        }
        else
        {
            button.isEnabled = false;
            value.text = ConstText.RANK_MAX;
            SetSprite();
        }
    }
    void OnClick()
    {
        // Only the rank cap is checked here; affordability is enforced through the
        // button.isEnabled value set in Update.
        if (stats.rank < Consts.MAX_RANK)
        {
            resourcesManager.materials -= CalculateMinerals();
            stats.rank++;
            SetSprite();
        }
    }

    void SetSprite()
    {
        
        // Ranks 0 to 4 map to rank1 to rank5; any other rank leaves the current sprite in place.
        switch (stats.rank)
        {
            case 0:
                sprite.sprite2D = rank1;
                break;
            case 1:
                sprite.sprite2D = rank2;
                break;
            case 2:
                sprite.sprite2D = rank3;
                break;
            case 3:
                sprite.sprite2D = rank4;
                break;
            case 4:
                sprite.sprite2D = rank5;
                break;
        }
    }
    int CalculateMinerals()
    {
        // The price is floor(m * RANK_PRICE_BASE_MULT + m * RANK_PRICE_MULT^rank). E.g. with 10
        // minerals, multipliers of 0.5 and 2, and rank 1, floor(5 + 20) gives 25.
        return Mathf.FloorToInt(stats.mineralsConsumed * Consts.RANK_PRICE_BASE_MULT + stats.mineralsConsumed * Mathf.Pow(Consts.RANK_PRICE_MULT, stats.rank));
    }
}
