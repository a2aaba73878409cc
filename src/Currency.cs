/// <summary>
/// The player's money. It never goes below zero.
/// </summary>
public class Currency
{
    private uint _quantity;

    public uint Quantity
    {
        get { return _quantity; }
    }

    public void Reset()
    {
        _quantity = 0;
    }

    public int GetQuantitySigned()
    {
        return (int)_quantity;
    }

    /// <summary>
    /// Adds to the balance; StatTracker counts what is added unless countAsEarned is false.
    /// </summary>
    public void AddCurrency(uint amount, bool countAsEarned)
    {
        _quantity += amount;
        if (countAsEarned && ProgressionMgr.Instance != null && ProgressionMgr.StatTracker != null)
        {
            ProgressionMgr.StatTracker.CurrentEpisode.CurrencyAdded += (int)amount;
        }
    }

    /// <summary>
    /// Adds a signed amount; a spending larger than the balance is refused and returns false.
    /// </summary>
    public bool AdjustCurrency(int amount)
    {
        if (amount < 0 && -amount > _quantity)
        {
            return false;
        }
        if (amount >= 0)
        {
            AddCurrency((uint)amount, true);
        }
        else
        {
            _quantity -= (uint)(-amount);
            if (ProgressionMgr.Instance != null && ProgressionMgr.StatTracker != null)
            {
                ProgressionMgr.StatTracker.CurrentEpisode.CurrencySpent += -amount;
            }
        }
        return true;
    }
}
