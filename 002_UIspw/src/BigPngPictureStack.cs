using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Dravator.Framework.Drawing;

namespace UIspw
{
    /// <summary>
    /// Classe de stockage des IImages empilées d'un BigPngPictureStack
    /// </summary>
    public class BigPngPictureStackItem
    {
        /// <summary>
        /// Couleur de ce bloc d'image
        /// </summary>
        public Color BackColor { get; set; }
        /// <summary>
        /// IImage de ce bloc d'image
        /// </summary>
        public IDrawable Image { get; set; }
    }

    /// <summary>
    /// Contrôle affichant un texte au-dessus d'une pile d'images
    /// </summary>
    public class BigPngPictureStack : BigControlBase
    {
        #region Propriétés privées
        // Texte de la zone de saisie
        private string _inputText;
        // Label de la zone de saisie
        private Label _inputLabel;
        // Liste des items
        private List<BigPngPictureStackItem> _items;
        #endregion

        #region Constructeur
        /// <summary>
        /// Constructeur
        /// </summary>
        public BigPngPictureStack(Control parentToAttach)
            : base(null, null, parentToAttach, VisibleElementsEnum.Input)
        {
            // Quelques événements de synchronisation
            if (_captionPanel != null)
            {
                // Colour and font changes on the top panel are forwarded to the info control,
                // which is null in input-only mode.
                _captionPanel.BackColorChanged += new EventHandler(_captionPanel_BackColorChanged);
                _captionPanel.ForeColorChanged += new EventHandler(_captionPanel_ForeColorChanged);
                _captionPanel.FontChanged += new EventHandler(_captionPanel_FontChanged);
            }
            if (_inputControlPanel != null)
            {
                // The bottom-panel handlers copy onto _inputLabel, so that label must exist before
                // any of these events fire.
                _inputControlPanel.BackColorChanged += new EventHandler(_inputControlPanel_BackColorChanged);
                _inputControlPanel.ForeColorChanged += new EventHandler(_inputControlPanel_ForeColorChanged);
                _inputControlPanel.FontChanged += new EventHandler(_inputControlPanel_FontChanged);
            }

            // Initialisation du panel principal
            this.IsInputSquaredRatio = false;
            this.SpaceBetweenPartsIsBorder = false;
            this.HaveState = true;
            this.IsToggle = false;
            this.CurveWidth = 10;
            this.CurveStyle = CurvedPanel.CurveStyleEnum.BottomEdge;
            this.TopLeftCornerIsCurved = false;
            this.TopRightCornerIsCurved = false;
            this.BottomLeftCornerIsCurved = false;
            this.BottomRightCornerIsCurved = false;
            // Default tile size is 280 by 68; the image bands share whatever height the label and
            // borders leave.
            this.Size = new Size(280, 68);

            // Thème
            AppThemeManager.Instance.SetThemeItem(this, -100);
            // Theme items are applied only to the panels that exist.
            if (this.InfoPanel != null)
            {
                AppThemeManager.Instance.SetThemeItem(this.InfoPanel, -101);
            }
            if (this.InputPanel != null)
            {
                AppThemeManager.Instance.SetThemeItem(this.InputPanel, -102);
            } 
            
            // Pas d'items
            _items = null;

            // Dernier réglage
            _inputControlPanel.ContinuePaint += new PaintEventHandler(_inputControlPanel_ContinuePaint);
        }

        /// <summary>
        /// Handler, backcolor du panel du haut changé
        /// </summary>
        private void _captionPanel_BackColorChanged(object sender, EventArgs e)
        {
            // The stored colour is updated even without an info control, so it stays in step with
            // the top panel.
            _infoBackColor = _captionPanel.BackColor;
            if (_infoControl != null)
            {
                _infoControl.BackColor = _captionPanel.BackColor;
            }
        }

        /// <summary>
        /// Handler, forecolor du panel du haut changé
        /// </summary>
        private void _captionPanel_ForeColorChanged(object sender, EventArgs e)
        {
            _infoForeColor = _captionPanel.ForeColor;
            if (_infoControl != null)
            {
                _infoControl.ForeColor = _captionPanel.ForeColor;
            }
        }

        /// <summary>
        /// Handler, font du panel du haut changé
        /// </summary>
        private void _captionPanel_FontChanged(object sender, EventArgs e)
        {
            if (_infoControl != null)
            {
                _infoControl.Font = _captionPanel.Font;
            }
            // A new font changes the caption height, so the inner layout is recomputed.
            this.ComputeSizes(ElementToResize.InsideSize);
        }

        /// <summary>
        /// Handler, backcolor du panel du bas changé
        /// </summary>
        private void _inputControlPanel_BackColorChanged(object sender, EventArgs e)
        {
            _inputLabel.BackColor = _inputControlPanel.BackColor;
        }

        /// <summary>
        /// Handler, forecolor du panel du bas changé
        /// </summary>
        private void _inputControlPanel_ForeColorChanged(object sender, EventArgs e)
        {
            _inputLabel.ForeColor = _inputControlPanel.ForeColor;
        }

        /// <summary>
        /// Handler, font du panel du bas changé
        /// </summary>
        private void _inputControlPanel_FontChanged(object sender, EventArgs e)
        {
            _inputLabel.Font = _inputControlPanel.Font;
        }

        /// <summary>
        /// Handler, dessin en fg par dessus le panel du bas (fond)
        /// </summary>
        private void _inputControlPanel_ContinuePaint(object sender, PaintEventArgs e)
        {
            // Y a-t-il des items
            if (_items == null || _items.Count == 0)
            {
                // Without items only the panel background shows.
                return;
            }

            // Hauteur d'une image
            int imageHeight = (Height - _inputLabel.Height - (2 + _items.Count) * BorderWidth) / _items.Count;
            // Position d'origine dans le panel du bas
            Rectangle rect = new Rectangle(BorderWidth, _inputLabel.Height + 2 * BorderWidth,
                Width - 2 * BorderWidth, imageHeight);

            // On dessine
            SolidBrush brush;
            // A null item still takes its slot, because the rectangle moves down regardless, so
            // later bands keep their positions.
            foreach (BigPngPictureStackItem item in _items)
            {
                // Aucun traitement s'il n'y a pas d'item
                if (item != null)
                {
                    // Background color
                    if (!item.BackColor.IsEmpty)
                    {
                        // An empty colour leaves the band unfilled, so the panel background shows
                        // through.
                        brush = new SolidBrush(item.BackColor);
                        try
                        {
                            e.Graphics.FillRectangle(brush, rect);
                        }
                        finally
                        {
                            if (brush != null)
                            {
                                brush.Dispose();
                            }
                        }
                    }

                    // Image
                    if (item.Image != null)
                    {
                        // The image is drawn after the fill so it sits on top of the band colour.
                        item.Image.DrawCenter(e.Graphics, rect);
                    }
                }

                // Itération
                rect.Y += imageHeight + BorderWidth;
            }
        }
        #endregion

        #region Méthodes privées
        /// <summary>
        /// Calcul des tailles pour les autres contrôles du BigPngPictureStack
        /// </summary>
        protected override void ComputeSizesForOtherControls(ElementToResize elementToResize)
        {
            // Ma base
            base.ComputeSizesForOtherControls(elementToResize);

            // Label d'info
            _inputLabel.Left = _inputLabel.Top = this.BorderWidth;
            // The label spans the inner width, and its auto height sets where the first band
            // starts. Example: Height 68, label 20, BorderWidth 2, three items give (68 - 20 - 5 ×
            // 2) / 3 = 12 pixels per band. The remainder of the integer division is left unused at
            // the bottom.
            _inputLabel.Width = this.Width - 2 * this.BorderWidth;
            ControlsSizeHelper.AutoHeight(_inputLabel);
        }

		/// <summary>
		/// Prépare le contrôle Info
		/// </summary>
		/// <param name="originalControl">le contrôle, nul si l'on en veut pas</param>
		protected override void InitializeInfoControl(Control originalControl)
        {
            // Y a t-il
            if (_visibleElements == VisibleElementsEnum.Input)
            {
                // Input-only mode has no info control; the top-panel handlers then only update the
                // stored colours.
                _infoControl = null;
                return;
            }

            // Info control
            _infoControl = originalControl != null ? originalControl : new Label();
            _isCaptionAutoReturn = true;
        }

		/// <summary>
		/// Prépare le contrôle Input
		/// </summary>
		/// <param name="originalControl">le contrôle, nul si l'on en veut pas</param>
		protected override void InitializeInputControl(Control originalControl)
        {
            // On ne tient pas compte du contrôle d'origine
            _inputControl = null;

            // Label d'input
            _inputLabel = new Label();
            // The label copies the panel's colours and font once here; later changes arrive
            // through the bottom-panel handlers.
            _inputControlPanel.Controls.Add(_inputLabel);
            _inputLabel.BackColor = _inputControlPanel.BackColor;
            _inputLabel.ForeColor = _inputControlPanel.ForeColor;
            _inputLabel.Font = _inputControlPanel.Font;
            _inputLabel.TextAlign = ContentAlignment.TopLeft;
            // Keeps the label above the other children of the bottom panel.
            _inputLabel.BringToFront();
        }
        #endregion

        #region Méthodes publiques
        /// <summary>
        /// Modifie les items
        /// </summary>
        public void SetItems(List<BigPngPictureStackItem> items)
        {
            // Raz
            _items = null;

            // Il y a des items non vides
            if (items != null && items.Count > 0)
            {
                // A list made only of nulls is treated as no items. The caller's list is kept by
                // reference, so later edits to it appear at the next paint.
                if (items.Count(i => i == null) < items.Count)
                {
                    _items = items;
                }
            }
        }
        #endregion

        #region Accesseurs
        /// <summary>
        /// Le texte de l'input (le bas)
        /// </summary>
        public override string Text
        {
            get
            {
                // Returns the displayed text, which is the result of CheckDisableHotkey and can
                // differ from the value last set.
                return _inputLabel.Text;
            }
            set
            {
                // The comparison is against the raw value last set, so setting the same value
                // again does nothing.
                if (value != _inputText)
                {
                    // Sauvegarde
                    _inputText = value;

                    _inputLabel.Text = CheckDisableHotkey(_inputText, true);
                }
            }
        }
        #endregion
    }
}
