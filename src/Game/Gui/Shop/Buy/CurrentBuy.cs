/*
 * Shop item button driven by a purchase state machine. On enable it picks idle or not-available by
 * comparing the price with collected coins. Idle waits for the current guy's jump or
 * OnButtonPress, then the buy state takes the price, notifies the shop UI, plays the one-time buy
 * animation and moves to bought. Subclasses override BuyType and the state methods to record what
 * was bought.
 */
namespace Calretro.Game.Gui.Shop.Buy
{
    using SaveDatas.Shop;
    using Singleton;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class CurrentBuy : MonoBehaviour
    {
        public virtual CategoryType BuyType
        {
            get
            {
                return CategoryType.weapons;
            }
        }
        /// <summary>
        /// The label is written once in TakeImgs, so a later change to price is not shown.
        /// </summary>
        public int price;

        protected GameObject imgOff, imgOn, gotIt, buy, buyShow;
        protected Text priceTxt;
        protected States states;
        /// <summary>
        /// Set by the button and cleared only in StIdle, so a press made while not idle stays
        /// pending until idle is reached.
        /// </summary>
        protected bool msgPressBuy;
        

        public virtual void OnEnable()
        {
            // Each enable replaces the state machine, so affordability is checked again every time
            // the item is shown.
            GoIdleOrAvailable();
        }
        public void OnButtonPress()
        {
            msgPressBuy = true;
        }
        public virtual void Awake()
        {
            TakeImgs();
        }
        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }
        protected void TakeImgs() 
        {
            imgOn = transform.Find("image_ON").gameObject;
            imgOff = transform.Find("image_OFF").gameObject;
            gotIt = transform.Find("got_it").gameObject;
            buy = transform.Find("buy").gameObject;
            buyShow = transform.Find("buy_showonce").gameObject;

            priceTxt = transform.Find("price").GetComponent<Text>();
            priceTxt.text = price.ToString();
        }
        protected virtual void GoIdleOrAvailable()
        {
            // Equal is enough: a price of 100 with exactly 100 coins counts as affordable.
            if (price <= SingleDontDestroy<ShopManager>.instance.allCollectedCoints)
            {
                states = new States(StIdle, true);
            }
            else
            {
                states = new States(StNotAvailable, true);
            }
        }
        protected IEnumerator ShowBuy()
        {
            Animator bShow = buyShow.GetComponent<Animator>();
            // If the buy animation is already at End, it is not played again.
            if (bShow.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                yield break;
            }
            buyShow.SetActive(true);
            do
            {
                // Polls every 0.4 seconds for End, then hides the object.
                yield return new WaitForSeconds(0.4f);
            }
            while (!bShow.GetCurrentAnimatorStateInfo(0).IsName("End"));
            buyShow.SetActive(false);

        }

        protected virtual IEnumerator<bool> StIdle()
        {
            imgOn.SetActive(true);
            imgOff.SetActive(false);
            buy.SetActive(true);
            priceTxt.gameObject.SetActive(true);
            gotIt.SetActive(false);

            // UIShopItems is looked up three parents up; until it has a CurrentGuy, both the jump
            // and the button press are ignored.
            UIShopItems items = transform.parent.parent.parent.GetComponent<UIShopItems>();

            while (true)
            {
                if (items.CurrentGuy != null)
                {
                    if (items.CurrentGuy.IsControlJump || msgPressBuy)
                    {
                        msgPressBuy = false;
                        states.SetState(StBuyShow);
                        break;
                    }
                }
                yield return true;
            }
            yield break;
        }
        protected virtual IEnumerator<bool> StBuyShow()
        {
            buy.SetActive(false);
            priceTxt.gameObject.SetActive(false);
            gotIt.SetActive(true);
            // A negative amount takes the price off the coins.
            SingleDontDestroy<ShopManager>.instance.OnAddedCoins(-price);
            SingleTemp<UIShopManager>.instance.OnBuy();
            StartCoroutine(ShowBuy());

            // Moves on to StBuyed, which subclasses override to record the purchase; the base
            // version only idles.
            states.SetState(StBuyed);

            yield return true;
        }
        protected virtual IEnumerator<bool> StBuyed()
        {
            while (true)
            {
                yield return true;
            }
            yield break;
        }
        /// <summary>
        /// End state for subclasses that leave StBuyed.
        /// </summary>
        protected virtual IEnumerator<bool> StBuyedUntil()
        {
            while (true)
            {
                yield return true;
            }
            yield break;
        }

        /// <summary>
        /// Owned look: the item is lit and shows only got_it, with no buy button or price.
        /// </summary>
        protected virtual IEnumerator<bool> StAlreadyBought()
        {
            imgOn.SetActive(true);
            imgOff.SetActive(false);
            buy.SetActive(false);
            priceTxt.gameObject.SetActive(false);
            gotIt.SetActive(true);
            buyShow.SetActive(false);
            while (true)
            {
                yield return true;
            }
            yield break;
        }
        protected virtual IEnumerator<bool> StNotAvailable()
        {
            imgOn.SetActive(false);
            imgOff.SetActive(true);
            buy.SetActive(false);
            priceTxt.gameObject.SetActive(true);
            gotIt.SetActive(false);            
            while (true)
            {
                yield return true;
            }
            yield break;
        }
    }
}
