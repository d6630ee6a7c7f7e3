/*
 * Vertical category picker for the shop window. Start collects every direct child whose name
 * begins with "c_". A state machine then reports the first category to UIShopManager and idles
 * until a player is set through OnGuyInShop. While a player is present, up or down input, or the
 * on-screen button flags, move the index one step. Each step switches the active category object,
 * reports the new name and briefly enlarges the arrow. OnGuyOut ends the session, and the arrows
 * hide at either end of the list.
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
    /// Категории витрины магазина. Листалка.
    /// </summary>
    public class UIShopCategory : MonoBehaviour
    {
        public ArrowClick clickProperty;

        #region Category Helper

        /// <summary>
        /// Wraps one category child. Its name is the third underscore-separated part of the object
        /// name, so names need at least two underscores: "c_01_weapons" gives "weapons".
        /// </summary>
        class Category
        {
            public GameObject gObject;

            public Category( Transform tm )
            {
                gObject = tm.gameObject;
                Name = tm.name.Split( '_' )[2];
            }

            public bool IsActive
            {
                get { return gObject.activeSelf; }
                set { gObject.SetActive( value ); }
            }

            public string Name
            {
                get;
                private set;
            }
        }

        #endregion

        #region My variables

        private States states;

        private List<Category> categories = new List<Category>();

        //all arrows
        private Transform arrowUp;
        private Transform arrowDown;

        private Image arrowUpImg;
        private Image arrowDownImg;
        private Color arrowUpBackupColor;
        private Color arrowDownBackupColor;
        /// <summary>
        /// True while an arrow pulse is running, so a second pulse is not started on top of it and
        /// the saved colour is the one put back.
        /// </summary>
        private bool isArrowBig;

        /// <summary>
        /// Starts at 0, so the first category collected is the one reported before any input.
        /// </summary>
        private int _currentCategoriesIndex;

        //messages
        private bool msgGuyOut = false;

        //Buttons
        private bool msgClickUp = false;
        private bool msgClickDown = false;

        #endregion

        #region Controlled variables

        public Guy CurrentGuy
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter hides the category at the old index before showing the new one, so a step
        /// leaves the old category off. The new value must be a valid index, because categories is
        /// indexed directly.
        /// </summary>
        private int currentCategoriesIndex
        {
            get{ return _currentCategoriesIndex; }
            set{ 
                categories[_currentCategoriesIndex].IsActive = false; //сбросить текущий элемент
                _currentCategoriesIndex = value;
                categories[_currentCategoriesIndex].IsActive = true; //включить текущий элемент
            }
        }

        #endregion

        #region Methods

        public void OnGuyInShop( Guy guy )
        {
            CurrentGuy = guy;
        }

        public void OnGuyOut()
        {
            msgGuyOut = true; //сообщить игрок выходит
        }

        public void OnButtonClickUp()
        {
            msgClickUp = true;
        }

        public void OnButtonClickDown()
        {
            msgClickDown = true;
        }

        #endregion
        #region Implemented Monobehaviour

        public void Start()
        {
            //запомнить все доступные категории
            foreach( Transform item in transform )
            {
                //Если поддиректории начинаются с c_
                //Это значит они являются доступными категориями
                if( item.name.StartsWith( "c_" ) )
                    categories.Add( new Category( item ) );
            }
            
            CurrentGuy = null;

            //выбераю все стрелочки
            arrowUp = transform.Find( "arrow_up" );
            arrowDown = transform.Find( "arrow_down" );
            arrowUpImg = arrowUp.GetComponent<Image>();
            arrowDownImg = arrowDown.GetComponent<Image>();
            // The original colours are saved so ShowArrowBig can restore them after tinting.
            arrowUpBackupColor = arrowUpImg.color;
            arrowDownBackupColor = arrowDownImg.color;

            // The state machine starts at once, and HideShowArrow then sets the arrows for index
            // 0.
            states = new States( StFirstItem, immedeateStart: true );
            HideShowArrow();
        }

        public void Update()
        {
            if( states )
                states.Update();
        }

        #endregion

        private void ShowCurrentItem()
        {
            //Сообщить ui итемов что у нас новая категория
            SingleTemp<UIShopManager>.instance.OnCategorySelected( categories[currentCategoriesIndex].Name );
        }

        /// <summary>
        /// Plays the click sound if one is set, scales the arrow to clickProperty.scale in x and y
        /// and tints it. After clickProperty.time seconds (0.15 by default) it restores scale 1 and
        /// the saved colour.
        /// </summary>
        private System.Collections.IEnumerator ShowArrowBig( Transform tm, Image img, Color backup )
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
            // With three categories, index 0 hides the up arrow, index 2 (Count - 1) hides the
            // down arrow, and index 1 shows both.
            if( currentCategoriesIndex < 1 )
                arrowUp.gameObject.SetActive( false );
            else if( !arrowUp.gameObject.activeSelf )
                arrowUp.gameObject.SetActive( true );

            if( currentCategoriesIndex >= categories.Count - 1 )
                arrowDown.gameObject.SetActive( false );
            else if( !arrowDown.gameObject.activeSelf )
                arrowDown.gameObject.SetActive( true );
        }

        #region States

        private IEnumerator<bool> StFirstItem()
        {
            ShowCurrentItem();
            states.SetState( StIdle );

            yield return true;
        }

        private IEnumerator<bool> StIdle()
        {
            HideShowArrow();

            while( true )
            {
                if( CurrentGuy != null )
                {
                    states.SetState( StGuyInShop );
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StGuyInShop()
        {
            HideShowArrow();

            while( true )
            {
                if( msgGuyOut ) //игрок вышел из магазина
                {
                    msgGuyOut = false;
                    CurrentGuy = null;
                    states.SetState( StIdle );

                    break;
                }

                // Up is checked before down. If both are signalled in one frame, only the up step
                // happens and the down button flag stays set for a later pass.
                if( CurrentGuy.IsControlUp || msgClickUp )
                {
                    msgClickUp = false;

                    states.SetState( StGoUp );
                    break;
                }

                if( CurrentGuy.IsControlDown || msgClickDown )
                {
                    msgClickDown = false;
                    states.SetState( StGoDown );
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StGoUp()
        {
            // At index 0 nothing changes and no pulse plays, but the state still waits for up to
            // be released.
            if( currentCategoriesIndex > 0 )
            {
                currentCategoriesIndex--;
                ShowCurrentItem();

                if( !isArrowBig )
                    StartCoroutine( ShowArrowBig( arrowUp, arrowUpImg, arrowUpBackupColor ) );
            }

            // Holding up moves only one step, because the state waits for up to be released before
            // going back to StGuyInShop.
            do yield return true;

            while( CurrentGuy.IsControlUp );
            states.SetState( StGuyInShop );
        }

        private IEnumerator<bool> StGoDown()
        {
            // Mirrors StGoUp; the Count - 1 bound keeps the index inside the list.
            if( currentCategoriesIndex < categories.Count - 1 )
            {
                currentCategoriesIndex++;
                ShowCurrentItem();

                if( !isArrowBig )
                    StartCoroutine( ShowArrowBig( arrowDown, arrowDownImg, arrowDownBackupColor ) );
            }

            do yield return true;

            while( CurrentGuy.IsControlDown );
            states.SetState( StGuyInShop );
        }

        #endregion
    }
}
