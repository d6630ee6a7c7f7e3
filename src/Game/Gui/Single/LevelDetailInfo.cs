/*
 * Shows one level entry's saved progress. Awake finds the child objects. The gun and blueprint
 * children are optional and are left null when absent. Start looks up the saved record for
 * levelName in MapManager. When a record exists, it marks the level completed, shows the collected
 * or uncollected gun icon and the blueprint count, and enables the next-level button. Without a
 * record, nothing is changed from the scene's defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Singleton;


namespace Calretro.Game.Gui.Single
{
    public class LevelDetailInfo : MonoBehaviour
    {
        public string levelName;
        public Button nextLevel;

        /// <summary>
        /// Denominator shown in the blueprint label.
        /// </summary>
        public int allBluepirntsCount = 5;

        private GameObject completed;
        
        private Text blueprintCount;

        private GameObject collectedGun;
        private GameObject collectedGunOff;
        private GameObject collectedGunOn;

        public void Awake()
        {
            completed = transform.Find( "completed" ).gameObject;

            Transform tm;

            tm = transform.Find( "coll_gun" );

            if( tm != null )
            {
                collectedGun = tm.gameObject;
                collectedGunOff = tm.Find( "gun_off" ).gameObject;
                collectedGunOn = tm.Find( "gun_on" ).gameObject;
            }

            tm = transform.Find( "coll_prints" );

            // Missing labels leave blueprintCount null, and Start then skips the count.
            if( tm != null ) //найти лейбл
    			blueprintCount = tm.Find ( "print_count" ).GetComponent<Text> ();
        }

        public void Start()
        {
            Level level = SingleDontDestroy<MapManager>.instance.GetLevel( levelName );

            if( level != null )//если мы имеем информацию о том что уровень пройден
            {
                completed.SetActive( true );

                if( collectedGun != null )
                {
                    collectedGun.SetActive( true );

                    // Only whether a weapon entry exists is checked, not its contents.
                    if( level.weapon != null ) //если оружие собирали
                    {
                        collectedGunOn.SetActive( true );
                        collectedGunOff.SetActive( false );
                    }
                    else //если не собирали
                    {
                        collectedGunOn.SetActive( false );
                        collectedGunOff.SetActive( true );
                    }
                }

                if( level.blueprint != null && blueprintCount != null ) //если есть инфрмация за сбор чертежей
                {
                    // The label's parent holds the count display and is switched on here.
                    blueprintCount.transform.parent.gameObject.SetActive( true );
                    // With 3 collected and the default total, this shows "3 / 5".
                    blueprintCount.text = string.Format( "{0} / {1}", level.blueprint.collected, allBluepirntsCount );
                }

                if( nextLevel != null ) //если есть кнопка следующего уровня
                {
                    nextLevel.interactable = true;
                }
            }
        }
    }
}
