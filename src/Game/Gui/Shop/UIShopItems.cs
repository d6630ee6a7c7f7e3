/*
 * Horizontal item carousel for the shop window. Start builds one Units group for each child of
 * "units", and each group holds its own child items and an index into them. A category name from
 * OnCategorySelected makes the group with that name current, which turns it on and rewinds it to
 * its first item. While a player is set and UIShopManager reports the shop open, full left or
 * right input, or the button flags, step the current group one item and briefly enlarge the arrow.
 * Clearing CurrentGuy schedules a rewind to the first item two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Gui.Shop
{
    /// <summary>
    /// Итемы витрины магазина. Листалка.
    /// </summary>
    public class UIShopItems : MonoBehaviour
    {
        public ArrowClick clickProperty;

        #region Units Helper

        /// <summary>
        /// Each child of the group object becomes one item and starts hidden. The group needs at
        /// least one child, because SetFirstElement always turns on index 0.
        /// </summary>
        class Units
        {
            private GameObject           centralUnit;
            private int                  currentIndexUnit;
            private List<GameObject>     allUnits = new List<GameObject>();

            public Units( Transform tm )
            {
                Name = tm.name;
                centralUnit = tm.gameObject;

                foreach( Transform item in tm )
                {
                    allUnits.Add( item.gameObject );
                    item.gameObject.SetActive( false );
                }
            }

            public string Name
            {
                get; private set;
            }

            /// <summary>
            /// Turning the group on and turning it off both rewind it to its first item, so a
            /// category shown again starts from the beginning.
            /// </summary>
            public bool activeUnit
            {
                get{ return centralUnit.activeSelf; }
                set{
                    centralUnit.SetActive( value );
                    SetFirstElement();
                }
            }

            /// <summary>
            /// isLeft and isRight mark the ends: with four items, index 0 is the left end and index
            /// 3 the right end.
            /// </summary>
            public bool isLeft
            {
                get{ return currentIndexUnit < 1; }
            }

            public bool isRight
            {
                get{ return currentIndexUnit >= allUnits.Count - 1; }
            }

            public void SetFirstElement()
            {
                foreach( GameObject item in allUnits )
                {
                    item.SetActive( false );
                }

                allUnits[ 0 ].SetActive( true );
                currentIndexUnit = 0;
            }

            /// <summary>
            /// Returns whether a step happened. The caller plays the arrow pulse only on true, so
            /// pressing against an end gives no feedback.
            /// </summary>
            public bool GoLeft()
            {
                if( currentIndexUnit > 0 )
                {
                    allUnits[ currentIndexUnit ].SetActive( false );
                    currentIndexUnit--;
                    allUnits[ currentIndexUnit ].SetActive( true );

                    return true;
                }

                return false;
            }

            public bool GoRight()
            {
                if( currentIndexUnit < allUnits.Count - 1 )
                {
                    allUnits[ currentIndexUnit ].SetActive( false );
                    currentIndexUnit++;
                    allUnits[ currentIndexUnit ].SetActive( true );

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Hides the item currently shown and rewinds. SetFirstElement hides every item anyway,
            /// so only the first item is left showing.
            /// </summary>
            public void ResetItems()
            {
                allUnits[ currentIndexUnit ].SetActive( false );
                SetFirstElement();
            }
        }

        #endregion

        #region My variables

        private States states;

        private List<Units> units = new List<Units>();

        private Units _currentUnits;

        //guy
        private Guy _guy;

        //all arrows
        private Transform arrowLeft;
        private Transform arrowRight;

        private Image arrowLeftImg;
        private Image arrowRightImg;
        private Color arrowLeftBackupColor;
        private Color arrowRightBackupColor;
        private bool isArrowBig;

        //messages
        private string msgSelected;

        //Buttons
        private bool msgClickLeft = false;
        private bool msgClickRight = false;

        #endregion

        #region Controlled variables

        /// <summary>
        /// The setter turns off the previous group before switching. Null is allowed; it leaves no
        /// group shown, and HideShowArrow then hides both arrows.
        /// </summary>
        private Units currentUnit
        {
            get{ return _currentUnits; }
            set{
                if( _currentUnits != null ) //если не пустой нам нужно отключить его элементы
                    _currentUnits.activeUnit = false;

                _currentUnits = value;

                if( _currentUnits != null ) //если не пустой нам нужно включить его элементы, иначе null
                    _currentUnits.activeUnit = true;
            }
        }

        /// <summary>
        /// Setting null starts ShowFirstUnit, which rewinds the current group after two seconds;
        /// setting a player starts nothing.
        /// </summary>
        public Guy CurrentGuy
        {
            get{return _guy;}
            set{ 
                _guy = value; //запомнить нового тукерного игрока

                if( _guy == null ) //он вышел нам нужно показать первый итем
                    StartCoroutine( ShowFirstUnit() );
            }
        }

        #endregion

        #region Methods

        public void OnCategorySelected( string name )
        {
            msgSelected = name;
        }

        public void OnButtonClickLeft()
        {
            msgClickLeft = true;
        }

        public void OnButtonClickRight()
        {
            msgClickRight = true;
        }

        #endregion

        #region Implemented Monobehaviour

        public void Start()
        {
            //запомнить все доступные юнит витрины магазина
            foreach( Transform item in transform.Find( "units" ) )
            {
                units.Add( new Units( item ) );
            }

            //выбераю все стрелочки
            arrowLeft = transform.Find( "arrow_left" );
            arrowRight = transform.Find( "arrow_right" );
            arrowLeftImg = arrowLeft.GetComponent<Image>();
            arrowRightImg = arrowRight.GetComponent<Image>();
            arrowLeftBackupColor = arrowLeftImg.color;
            arrowRightBackupColor = arrowRightImg.color;


            states = new States( StIdle, immedeateStart: true );
        }

        public void Update()
        {
            if( states )
                states.Update();
        }

        #endregion

        #region My Methods

        /// <summary>
        /// Same pulse as the category picker: sound, scale and tint come from clickProperty and are
        /// undone after clickProperty.time seconds, and isArrowBig blocks overlapping pulses.
        /// </summary>
        System.Collections.IEnumerator ShowArrowBig( Transform tm, Image img, Color backup )
        {
            isArrowBig = true;

            if( clickProperty.sound != null )
                clickProperty.sound.Play();

            tm.localScale = new Vector3( clickProperty.scale, clickProperty.scale, 1f);
            img.color = clickProperty.color;

            yield return new WaitForSeconds( clickProperty.time );

            tm.localScale = Vector3.one;
            img.color = backup;

            isArrowBig = false;
        }

        private void HideShowArrow()
        {
            if( currentUnit == null  || currentUnit.isLeft )
                arrowLeft.gameObject.SetActive( false );
            else if( !arrowLeft.gameObject.activeSelf )
                arrowLeft.gameObject.SetActive( true );

            if( currentUnit == null || currentUnit.isRight )
                arrowRight.gameObject.SetActive( false );
            else if( !arrowRight.gameObject.activeSelf )
                arrowRight.gameObject.SetActive( true );
        }

        #endregion

        /// <summary>
        /// The delay comes before the rewind, so if a player is set again within the two seconds,
        /// the group is still rewound when the delay ends.
        /// </summary>
        System.Collections.IEnumerator ShowFirstUnit()
        {
            yield return new WaitForSeconds( 2f );
            if( currentUnit != null )
                currentUnit.ResetItems();
            HideShowArrow();
        }

        #region States

        IEnumerator<bool> StIdle()
        {
            HideShowArrow();

            while( true )
            {
                // A pending category is handled before movement input, so when a selection and a
                // press arrive in the same frame, the selection goes first.
                if( msgSelected != null ) //выбрана сообщением категория
                {
                    states.SetState( StSelectedCategory );
                    break;
                }

                if( CurrentGuy != null && SingleTemp<UIShopManager>.instance.IsOpen )
                {
                    // Only full deflection moves the carousel: x must reach -1 or 1, so a partial
                    // push of 0.5 does nothing.
                    Vector3 dirHorisontal = CurrentGuy.ControlHorizontal; //горизонтальное направление
                    
                    if( dirHorisontal.x <= -1f || msgClickLeft ) //если попали под коэффициент движения у нас ставит состояние
                    {
                        msgClickLeft = false;

                        states.SetState( StGoLeft );
                        break;
                    }

                    if( dirHorisontal.x >= 1f || msgClickRight ) //если попали под коэффициент движения у нас ставит состояние
                    {
                        msgClickRight = false;

                        states.SetState( StGoRight );
                        break;
                    }
                }
                
                yield return true;
            }
        }

        IEnumerator<bool> StGoLeft()
        {
            if( currentUnit != null && currentUnit.GoLeft() && !isArrowBig )
                StartCoroutine( ShowArrowBig( arrowLeft, arrowLeftImg, arrowLeftBackupColor ) );

            // The state is switched before the release wait. The wait then yields until x is no
            // longer negative, and it stops early if CurrentGuy becomes null, so no property is
            // read from a missing player.
            states.SetState( StIdle );

            do{
                yield return true;

                if( CurrentGuy == null )
                    break;
            }while( (CurrentGuy.ControlHorizontal.x < 0f) ); //чтоб не проскочил наезжая кнопкой стороны второй раз
        }

        IEnumerator<bool> StGoRight()
        {
            if( currentUnit != null && currentUnit.GoRight() && !isArrowBig )
                StartCoroutine( ShowArrowBig( arrowRight, arrowRightImg, arrowRightBackupColor ) );

            states.SetState( StIdle );

            do{
                yield return true;

                if( CurrentGuy == null )
                    break;
            }while( CurrentGuy.ControlHorizontal.x > 0f ); //чтоб не проскочил наезжая кнопкой стороны второй раз
        }

        IEnumerator<bool> StSelectedCategory()
        {
            //поискать юнит с тем же именем
            Units findUnit = null;
            // The first group whose object name equals the selected name is used. With no match,
            // the current group stays as it was, and msgSelected is cleared either way.
            foreach( Units item in units )
            {
                if( item.Name == msgSelected )
                {
                    findUnit = item;
                    break;
                }
            }

            msgSelected = null;

            if( findUnit != null ) //если нашло юнит с тем же именем сделать его центральным
            {
                currentUnit = findUnit;
            }

            states.SetState( StIdle );
            yield return true;
        }

        #endregion
    }
}
