/*
 * Pays the player for each listed item in turn and builds the receipt text as it goes.
 * StartScannedListAnimation starts one coroutine, which waits itemDelay before each item, then
 * adds price times quantity to a running total, credits that payment through the terminal's
 * AdjustMoney and appends a line to listLabel. totalLabel gets the total only after the last item.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The items the terminal bought from the player: listed one after another, each one's price times
/// its quantity paid to the player as it shows, then the total.
/// </summary>
[RequireComponent(typeof(TerminalsStateController))]
public class ScannedItemsList : MonoBehaviour
{
    public class Item
    {
        public readonly string name;
        public readonly int price;
        public readonly int quantity;
        public readonly string icon;

        public Item(string name, int price, int quantity, string icon)
        {
            this.name = name;
            this.price = price;
            this.quantity = quantity;
            this.icon = icon;
        }
    }

    public Item[] items = new Item[0];

    [SerializeField]
    private UILabel listLabel = null;
    [SerializeField]
    private UILabel totalLabel = null;
    [SerializeField]
    private float itemDelay = 0.5f;

    private bool animationStarted;

    public void StartScannedListAnimation()
    {
        // The flag is never reset, so later calls do nothing even after the list has finished, and
        // each item is paid only once per component.
        if (!animationStarted)
        {
            animationStarted = true;
            StartCoroutine(ScannedListAnimation());
        }
    }

    private IEnumerator ScannedListAnimation()
    {
        TerminalsStateController terminal = GetComponent<TerminalsStateController>();
        int total = 0;
        string list = string.Empty;

        for (int i = 0; i < items.Length; ++i)
        {
            // A new waiter for each item, so the delay also comes before the first line; three
            // items mean three waits before the total shows.
            RealTimeCoroutineWaiter timer = new RealTimeCoroutineWaiter();
            timer.StartTimer(itemDelay);
            while (timer.Iterate())
            {
                yield return null;
            }

            // Example: price 40 and quantity 3 pay 120 and add the line "name x3  120".
            int payment = items[i].price * items[i].quantity;
            total += payment;
            terminal.AdjustMoney(payment);

            list += string.Format("{0} x{1}  {2}\n", items[i].name, items[i].quantity, payment);
            if (listLabel != null)
            {
                listLabel.text = list;
            }
        }

        // With no items the loop is skipped and the total shows 0.
        if (totalLabel != null)
        {
            totalLabel.text = total.ToString();
        }
    }
}
