/*
 * Drives three upgrade panels whose indexes 0, 1 and 2 stand for the time, tips and gems stats in
 * GeneralStats. Start gives each panel its index. Refresh sets visibility, next value, price and
 * progress from the current level, then rewrites localized labels and price colours. Button buys
 * the next level when coins cover its price and otherwise opens the store. For level l the current
 * value is table[l] and the next is table[l + 1], and a stat is maxed when l + 1 reaches the table
 * length.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradesPanelController : MonoBehaviour
{
    public NewUpgradePanel[] panels;

    public static UpgradesPanelController instance;

    /// <summary>
    /// One flag per panel, set by RefreshTexts to whether the next level is affordable.
    /// </summary>
    bool[] blink = new bool[3];

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            // Runs in Start, after every Awake, so each panel's own setup has happened first.
            panels[i].SetIndex(i);
        }
    }

    public void RefreshLocalizedTexts()
    {
        // At level 0 only the label is shown. Above it the current table value follows with its
        // unit.
        panels[0].actualUpgradeInfo.text = Localization.GetText("upgrades_panel", 1) + (GeneralStats.timeUpgradeLvl.content > 0 ? ": " + GeneralStats.timeUpgrades[GeneralStats.timeUpgradeLvl.content].content + "s" : string.Empty);
        panels[0].finalUpgradeInfo.text = Localization.GetText("upgrades_panel", 1) + ": " + GeneralStats.timeUpgrades[GeneralStats.timeUpgradeLvl.content].content + "s";
        panels[0].lvl.text = Localization.GetText("upgrades_panel", 5) + " " + GeneralStats.timeUpgradeLvl.content;

        panels[1].actualUpgradeInfo.text = Localization.GetText("upgrades_panel", 2) + (GeneralStats.tipsUpgradeLvl.content > 0 ? ": " + GeneralStats.tipsUpgrades[GeneralStats.tipsUpgradeLvl.content].content + "%" : string.Empty);
        panels[1].finalUpgradeInfo.text = Localization.GetText("upgrades_panel", 2) + ": " + GeneralStats.tipsUpgrades[GeneralStats.tipsUpgradeLvl.content].content + "%";
        panels[1].lvl.text = Localization.GetText("upgrades_panel", 5) + " " + GeneralStats.tipsUpgradeLvl.content;

        // Gems table entries are concatenated directly, while the other two stats read their
        // .content.
        panels[2].actualUpgradeInfo.text = Localization.GetText("upgrades_panel", 3) + (GeneralStats.gemsUpgradeLvl.content > 0 ? ": " + GeneralStats.gemsUpgrades[GeneralStats.gemsUpgradeLvl.content] + "%" : string.Empty);
        panels[2].finalUpgradeInfo.text = Localization.GetText("upgrades_panel", 3) + ": " + GeneralStats.gemsUpgrades[GeneralStats.gemsUpgradeLvl.content] + "%";
        panels[2].lvl.text = Localization.GetText("upgrades_panel", 5) + " " + GeneralStats.gemsUpgradeLvl.content;
    }

    public void Refresh()
    {
        //First
        bool completed = GeneralStats.timeUpgradeLvl.content + 1 >= GeneralStats.timeUpgrades.Length;

        panels[0].actualUpgradeInfo.enabled = !completed;
        panels[0].button.SetActive(!completed);
        panels[0].completed.enabled = completed;
        panels[0].finalUpgradeInfo.enabled = completed;
        // When maxed the next value falls back to 0, which stays hidden because nextUpgradeInfo is
        // disabled on that branch.
        panels[0].nextUpgradeInfo.text = string.Empty + (GeneralStats.timeUpgradeLvl.content + 1 >= GeneralStats.timeUpgrades.Length ? 0 : GeneralStats.timeUpgrades[(GeneralStats.timeUpgradeLvl.content + 1)].content) + "s";
        panels[0].nextUpgradeInfo.enabled = !completed;
        panels[0].price.text = string.Empty + (GeneralStats.timeUpgradeLvl.content + 1 >= GeneralStats.timeUpgradesPrice.Length ? 0 : GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content + 1].content);
        // Level over the last index, so level 2 in a table of 5 fills 2 / 4 = 0.5.
        panels[0].progress.fillAmount = (float)(GeneralStats.timeUpgradeLvl.content) / (GeneralStats.timeUpgrades.Length - 1);
        panels[0].progressBar.SetActive(!completed);
        panels[0].tick.enabled = completed;

        //Second
        completed = GeneralStats.tipsUpgradeLvl.content + 1 >= GeneralStats.tipsUpgrades.Length;

        panels[1].actualUpgradeInfo.enabled = !completed;
        panels[1].button.SetActive(!completed);
        panels[1].completed.enabled = completed;
        panels[1].finalUpgradeInfo.enabled = completed;
        panels[1].nextUpgradeInfo.text = string.Empty + (GeneralStats.tipsUpgradeLvl.content + 1 >= GeneralStats.tipsUpgrades.Length ? 0 : GeneralStats.tipsUpgrades[(GeneralStats.tipsUpgradeLvl.content + 1)].content) + "%";
        panels[1].nextUpgradeInfo.enabled = !completed;
        panels[1].price.text = string.Empty + (GeneralStats.tipsUpgradeLvl.content + 1 >= GeneralStats.tipsUpgradesPrice.Length ? 0 : GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content + 1].content);
        panels[1].progress.fillAmount = (float)(GeneralStats.tipsUpgradeLvl.content) / (GeneralStats.tipsUpgrades.Length - 1);
        panels[1].progressBar.SetActive(!completed);
        panels[1].tick.enabled = completed;

        //Third
        completed = GeneralStats.gemsUpgradeLvl.content + 1 >= GeneralStats.gemsUpgrades.Length;

        panels[2].actualUpgradeInfo.enabled = !completed;
        panels[2].button.SetActive(!completed);
        panels[2].completed.enabled = completed;
        panels[2].finalUpgradeInfo.enabled = completed;
        panels[2].nextUpgradeInfo.text = string.Empty + (GeneralStats.gemsUpgradeLvl.content + 1 >= GeneralStats.gemsUpgrades.Length ? 0 : GeneralStats.gemsUpgrades[(GeneralStats.gemsUpgradeLvl.content + 1)]) + "%";
        panels[2].nextUpgradeInfo.enabled = !completed;
        panels[2].price.text = string.Empty + (GeneralStats.gemsUpgradeLvl.content + 1 >= GeneralStats.gemsUpgradesPrice.Length ? 0 : GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content + 1].content);
        panels[2].progress.fillAmount = (float)(GeneralStats.gemsUpgradeLvl.content) / (GeneralStats.gemsUpgrades.Length - 1);
        panels[2].progressBar.SetActive(!completed);
        panels[2].tick.enabled = completed;

        RefreshLocalizedTexts();

        RefreshTexts();
    }

    public void RefreshTexts()
    {
        // White when maxed or affordable, red otherwise; for example, price 100 with 80 coins
        // turns it red.
        panels[0].price.color = GeneralStats.timeUpgradeLvl.content + 1 >= GeneralStats.timeUpgradesPrice.Length ? Color.white : GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content + 1].content <= GeneralStats.coins.content ? Color.white : Color.red;
        blink[0] = (GeneralStats.timeUpgradeLvl.content + 1 >= GeneralStats.timeUpgradesPrice.Length ? false : GeneralStats.timeUpgradesPrice[(GeneralStats.timeUpgradeLvl.content + 1)].content <= GeneralStats.coins.content);

        panels[1].price.color = GeneralStats.tipsUpgradeLvl.content + 1 >= GeneralStats.tipsUpgradesPrice.Length ? Color.white : GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content + 1].content <= GeneralStats.coins.content ? Color.white : Color.red;
        blink[1] = (GeneralStats.tipsUpgradeLvl.content + 1 >= GeneralStats.tipsUpgradesPrice.Length ? false : GeneralStats.tipsUpgradesPrice[(GeneralStats.tipsUpgradeLvl.content + 1)].content <= GeneralStats.coins.content);

        panels[2].price.color = GeneralStats.gemsUpgradeLvl.content + 1 >= GeneralStats.gemsUpgradesPrice.Length ? Color.white : GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content + 1].content <= GeneralStats.coins.content ? Color.white : Color.red;
        blink[2] = (GeneralStats.gemsUpgradeLvl.content + 1 >= GeneralStats.gemsUpgradesPrice.Length ? false : GeneralStats.gemsUpgradesPrice[(GeneralStats.gemsUpgradeLvl.content + 1)].content <= GeneralStats.coins.content);
    }

    /// <summary>
    /// Each branch checks the price of level + 1. After Add(1) the level equals the purchased
    /// level, so the same price is charged: at level 2 with price[3] = 100 and 150 coins, the level
    /// becomes 3 and coins 50.
    /// </summary>
    public void Button(int index)
    {
        if (index == 0 && GeneralStats.coins.content >= GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content + 1].content)
        {
            //Actualizar
            GeneralStats.timeUpgradeLvl.Add(1);
            GeneralStats.coins.Add(-GeneralStats.timeUpgradesPrice[GeneralStats.timeUpgradeLvl.content].content);

            // Refresh redraws this panel set, including the price colours that depend on the new
            // coin total.
            Refresh();
            GameControl.instance.RefreshCoins();
            StaticAnalytics.Upgrade("time", GeneralStats.timeUpgradeLvl.content);
        }
        else if (index == 1 && GeneralStats.coins.content >= GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content + 1].content)
        {
            //Actualizar
            GeneralStats.tipsUpgradeLvl.Add(1);
            GeneralStats.coins.Add(-GeneralStats.tipsUpgradesPrice[GeneralStats.tipsUpgradeLvl.content].content);

            Refresh();
            GameControl.instance.RefreshCoins();
            StaticAnalytics.Upgrade("tips", GeneralStats.tipsUpgradeLvl.content);
        }
        else if (index == 2 && GeneralStats.coins.content >= GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content + 1].content)
        {
            //Actualizar
            GeneralStats.gemsUpgradeLvl.Add(1);
            GeneralStats.coins.Add(-GeneralStats.gemsUpgradesPrice[GeneralStats.gemsUpgradeLvl.content].content);

            Refresh();
            GameControl.instance.RefreshCoins();
            StaticAnalytics.Upgrade("gems", GeneralStats.gemsUpgradeLvl.content);
        }
        else
        {
            //No tienes suficiente, llevar a tienda
            GameControl.instance.Store();
        }
    }
}
