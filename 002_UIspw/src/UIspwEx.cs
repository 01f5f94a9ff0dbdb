using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Dravator.Framework.Windows.Forms;

namespace UIspw {
    #region ComboBoxEx.

    /// <summary>
    /// Extension à la classe ComboBox.
    /// </summary>
    public static class ComboBoxEx {
        /// <summary>
        /// Ajoute la collection d'éléments spécifiée à la fin de la ComboBox.
        /// </summary>
        /// <param name="items">La collection d'éléments avec laquelle on étend la ComboBox.</param>
        /// <param name="collection">Un System.Collections.IEnumerable contenant les éléments à ajouter à la ComboBox.</param>
        public static void AddRange(this ComboBox.ObjectCollection items, IEnumerable collection) {
            // Items are added one at a time in enumeration order; if one Add throws, the items
            // added before it stay in the list.
            if (items == null)
                throw new ArgumentNullException("items");

            if (collection == null)
                throw new ArgumentNullException("collection");

            foreach (var item in collection)
                items.Add(item);
        }

        /// <summary>
        /// Retourne une énumeration qui parcourt l'ensemble des éléments d'une ComboBox.
        /// </summary>
        /// <param name="items">The collection d'éléments d'une ComboBox à parcourir.</param>
        /// <returns>Une énumeration qui parcourt l'ensemble des éléments d'une ComboBox.</returns>
        internal static IEnumerable<object> Enumerate(this ComboBox.ObjectCollection items) {
            // Because this is an iterator, the null check runs only when enumeration starts, not
            // when the method is called.
            if (items == null)
                throw new ArgumentNullException("items");

            foreach (var item in items)
                yield return item;
        }
    }
    #endregion ComboBoxEx.

    #region BigComboBoxEx.

    /// <summary>
    /// Extension à la classe BigComboBox.
    /// </summary>
    public static class BigComboBoxEx {
        #region Fonctions.

        /// <summary>
        /// Ajuste la largeur de chaque élément d'une BigComboBox avec sa largeur actuelle.
        /// </summary>
        /// <param name="bigCombo">La BigComboBox.</param>
        public static void AdjustElementsWidth(this BigComboBox bigCombo) {
            if (bigCombo == null)
                throw new ArgumentNullException("bigCombo");

            AdjustElementsWidth(bigCombo, bigCombo.Width);
        }

        /// <summary>
        /// Ajuste la largeur de chaque élément d'une BigComboBox avec la largeur spécifiée.
        /// </summary>
        /// <param name="bigCombo">La BigComboBox.</param>
        /// <param name="width">Largeur choisie pour chaque élément de la BigComboBox.</param>
        public static void AdjustElementsWidth(this BigComboBox bigCombo, int width) {
            if (bigCombo == null)
                throw new ArgumentNullException("bigCombo");

            // The gap between the list width and the element width is kept. Example: list 300,
            // elements 280, so the gap is 20; a width of 400 gives elements of 380.
            var sizeElement = bigCombo.BLB.SizeOfElements;
            var diff = bigCombo.BLB.Width - sizeElement.Width;
            sizeElement.Width = width - diff;
            bigCombo.BLB.SizeOfElements = sizeElement;
        }

        /// <summary>
        /// Ferme toutes les BigComboBox actives lorsque l'utilisateur clique sur
        /// un élément du panel spécifié.
        /// </summary>
        /// <param name="control">Le control où l'evenement s'attache.</param>
        public static void CollapseAllOnControlClick(Control control) {
            // A BigComboBox given as the root gets no handler.
            if (control is BigComboBox)
                return;

            // One handler is shared by every control in the tree. Calling this method twice on the
            // same tree subscribes each control twice.
            var actionToDo = new EventHandler((sender, e) => { BigComboBox.CollapseAll(); });

            // BigComboBox children are neither subscribed nor walked into. Their BLB is recorded
            // so that, if it is reached later in the walk, it is skipped as well.
            List<Control> blb = new List<Control>();
            var control2loopTrough = new Queue<Control>();
            control2loopTrough.Enqueue(control);

            // Breadth-first walk over the whole child tree, starting with the given control
            // itself.
            while (control2loopTrough.Count != 0) {
                control = control2loopTrough.Dequeue();
                control.Click += actionToDo;

                foreach (Control c in control.Controls) {
                    if (c is BigComboBox)
                        blb.Add(((BigComboBox)c).BLB);
                    else if(!blb.Contains(c))
                        control2loopTrough.Enqueue(c);
                }
            }
        }
        #endregion Fonctions.
    }

  

    #endregion BigComboBoxEx.

    #region BigListBoxEx.

    /// <summary>
    /// Extension à la classe ListViewForBigListBox.
    /// </summary>
    public static class ListViewForBigListBoxEx {
        /// <summary>
        /// Ajoute la collection d'éléments spécifiée à la fin du ListViewForBigListBox.
        /// </summary>
        /// <param name="listView">Le ListViewForBigListBox.</param>
        /// <param name="collection">Un System.Collections.IEnumerable contenant les éléments à ajouter au ListViewForBigListBox.</param>
        public static void AddRangeItems(this ListViewForBigListBox listView, IEnumerable collection) {
            if (listView == null)
                throw new ArgumentNullException("listView");

            if (collection == null)
                throw new ArgumentNullException("collection");

            // Each element is passed to AddItem in enumeration order.
            foreach (var item in collection)
                listView.AddItem(item);
        }
    }
    #endregion BigListBoxEx.
}
