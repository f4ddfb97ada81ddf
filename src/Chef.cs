/*
 * Wraps stored progress and state values for one chef. It derives unlock status, displayed
 * progress and percentage by comparing progress with a server-side maximum. The first chef of each
 * restaurant group counts as fully progressed and unlocked.
 */
using UnityEngine;

public class Chef
{
    int index = 0;
    public PrefInt progress;
    private PrefInt state;
    ServerInt maxProgress; // level in game
    bool m_mainChef;

    public Chef(PrefInt _progress, ServerInt _maxProgress, int _index, PrefInt _state)
    {
        index = _index;
        progress = _progress;
        maxProgress = _maxProgress;
        // True for indices 0, N, 2N and so on, where N is chefsPerRestaurant.
        m_mainChef = (index % GeneralStats.chefsPerRestaurant) == 0;
        state = _state;
    }

    public bool mainChef
    {
        get
        {
            return m_mainChef;
        }
    }

    public string Name()
    {
        return Localization.GetText("animal_names", index, false);
    }

    public bool Unlocked()
    {
        // Unlocked by being a main chef, by reaching the maximum, or by any state above 0.
        return mainChef || progress.content >= maxProgress.content || state.content > 0;
    }

    public int Progress()
    {
        return mainChef ? maxProgress.content : progress.content;
    }

    public int MaxProgress()
    {
        return maxProgress.content;
    }

    public bool NewChef()
    {
        return state.content == 2;
    }
    #region setting
    public void SetProgress(int _newProgress)
    {
        progress.SetValue(_newProgress, false);
    }

    public void Unlock()
    {
        state.SetValue(1, false);
    }

	public void SetNew(bool _new)
    {
        // SetNew(false) keeps state 1 when the chef was unlocked or new (1 or 2), and leaves 0
        // otherwise.
        state.SetValue(_new ? 2 : (state.content > 0 ? 1 : 0), false);
    }
    #endregion

    #region actions
    public float ProgressPercent()
    {
        // A maximum of 0 or less counts as complete, which avoids dividing by zero.
        if (maxProgress.content <= 0)
        {
            return 1;
        }
        return mainChef ? 1 : (float)progress.content / maxProgress.content;
    }

    public void AddProgress(int _clientsServed)
    {
        int oldprogress = progress.content;
        progress.Add(_clientsServed);
        // Analytics fire only on the call whose addition crosses the maximum, not on later calls.
        if (oldprogress < MaxProgress() && progress.content >= MaxProgress())
        {
            StaticAnalytics.Got("Character", "char_" + index, GeneralStats.TotalOrders());
        }
    }
    #endregion
}
