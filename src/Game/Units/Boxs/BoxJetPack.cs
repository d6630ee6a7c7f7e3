/*
 * Jetpack box built on BoxGift. Awake registers its spriteName child and a callback that hands
 * this box to the opening player's jet manager.
 */
namespace Calretro.Game.Units.Boxs
{
    using Calretro.Game.Units.Player;
    using UnityEngine;

    public class BoxJetPack : BoxGift
    {
        public GameObject throwJet;
        public GameObject smoke;
        
        public bool isNoRespawn;
        public int fuelCount = 5;
        public string spriteName = "i_jetpack";

        private int newFuelCount = -1;

        public void Awake()
        {
            SetOpenCloseObjects(transform.Find(spriteName).gameObject, (Collider2D other) =>
            {
                if (other != null && other.tag == "Player")
                {
                    Guy g = other.GetComponent<Guy>();
                    g.mgJet.GetJet = this;
                    // newFuelCount starts at -1, so fuel is overridden only after OnTrigger has
                    // stored a positive count.
                    if (newFuelCount > 0)
                    {
                        g.mgJet.fuelCount = newFuelCount;
                    }
                }
            });
        }

        public void OnTrigger(Collider2D coli, int count)
        {
            OnTriggerEnter2D(coli);
            // The count can be stored after the trigger call because the callback reads it later,
            // when StateOpen runs during an Update.
            newFuelCount = count;
        }

    }
}
