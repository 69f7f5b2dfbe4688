using System.ComponentModel;
using System.Collections.Generic;
using Delta.Rendering;
using Delta.UserInterface.Base;
using Delta.UserInterface.LayoutProperties;
using Delta.UserInterface.Materials;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using Delta.Utilities.Helpers.Preloading;
using Delta.Utilities.Xml;

namespace Delta.UserInterface.Controls
{
    /// <summary>
    /// Checkbox control with check functionality. All checkbox states should be done using the CheckboxButton instead of this class.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [DisplayName("CheckBox")]
    public class CheckBox : StackPanel
    {
        #region Constants

        /// <summary>
        /// Default size for checkbox control
        /// </summary>
        public static readonly Size DefaultCheckboxControlSize = new Size(200f / 1000f, 30f / 1000f);

        /// <summary>
        /// Default size for checkbox control checker
        /// </summary>
        public static readonly Size DefaultCheckerSize = new Size(20f / 1000f, 20f / 1000f);

        // XML stuff
        private const string CheckBoxBackgroundMaterialProperty = "CheckboxOffMaterial";
        private const string CheckBoxCheckedMaterialProperty = "CheckboxOnMaterial";
        private const string CheckBoxStateProperty = "CheckBoxState";

        #endregion

        #region Members and properties

        /// <summary>
        /// Checkbox status changed event
        /// </summary>
        public CheckBoxChangedEvent Changed;

        /// <summary>
        /// Is the checkbox checked
        /// </summary>
        private bool isChecked;

        /// <summary>
        /// Checkbox's check status
        /// </summary>
        [Browsable(true)]
        [DisplayName("IsChecked")]
        [Description("Is the checkbox checked as default?")]
        [Category("Checkbox")]
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // Changed fires only when SetChecked really flips the state; setting the same
                // value again raises nothing.
                bool oldValue = isChecked;
                SetChecked(value);
                if (oldValue != isChecked && Changed != null)
                {
                    Changed(this, isChecked);
                }
            }
        }

        /// <summary>
        /// Button showing the backgrounds.
        /// </summary>
        public Button CheckboxButton { get; set; }

        /// <summary>
        /// Label for checkbox.
        /// </summary>
        public Label CheckboxLabel { get; set; }

        /// <summary>
        /// Material for checked.
        /// </summary>
        [Category("Checkbox")]
        [Browsable(true)]
        [DisplayName("CheckedMaterial")]
        [Description("Material for checked")]
        public Material CheckBoxCheckedMaterial { get; set; }

        /// <summary>
        /// Material for not checked.
        /// </summary>
        [Category("Checkbox")]
        [Browsable(true)]
        [DisplayName("NotCheckedMaterial")]
        [Description("Material for not checked")]
        public Material CheckBoxBackgroundMaterial { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Empty constructor called by engine.
        /// </summary>
        public CheckBox()
            : this(false)
        {
        }

        /// <summary>
        /// Constructor or the control.
        /// </summary>
        /// <param name="constructFromContent">Do we use this instance for loading the UI component from an UI file or not</param>
        public CheckBox(bool constructFromContent)
            : base(constructFromContent)
        {
            // The size is a fraction of the design width: 200/1000 by 30/1000 gives 0.2 by 0.03,
            // which is 200 by 30 pixels on a 1000-wide design.
            Size = DefaultCheckboxControlSize;

            CheckBoxBackgroundMaterial = new Material("DefaultCheckboxOff");
            CheckBoxCheckedMaterial = new Material("DefaultCheckboxOn");
            ActiveMaterial = new Material("ItemsystemAutobuyGlow");

            // When the control is loaded from a layout file, the button and label come from the
            // file's children, and AssignReferences looks them up by identifier instead.
            if (!constructFromContent)
            {
                // Checkbox checker
                CheckboxButton = new Button()
                {
                    Size = DefaultCheckerSize,
                    HorizontalAlignment = HorizontalAlignmentType.Left,
                    VerticalAlignment = VerticalAlignmentType.Center,
                    DefaultMaterial = new Material("DefaultCheckboxOff"),
                    Identifier = "CheckBoxButton",
                    Dynamic = true
                };
                // The button shows only the checked or unchecked material, so its own label text
                // is cleared.
                CheckboxButton.ButtonLabel.Text = "";
                // The button is added first so the horizontal stack puts the checker to the left
                // of the label.
                Add(CheckboxButton);

                // Checkbox label
                CheckboxLabel = new Label()
                {
                    Size = DefaultCheckboxControlSize,
                    HandleInput = false,
                    HorizontalAlignment = HorizontalAlignmentType.Stretch,
                    VerticalAlignment = VerticalAlignmentType.Stretch,
                    Identifier = "CheckBoxLabel",
                    Dynamic = true
                };
                Add(CheckboxLabel);
            }

            // Set directly rather than through IsChecked, so construction never raises Changed.
            isChecked = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set checkbox status.
        /// </summary>
        /// <param name="value">Is checkbox checked or not.</param>
        public void SetChecked(bool value)
        {
            if (value != isChecked)
            {
                isChecked = value;
                // Marking the control dirty makes HandleDirtyFlag swap the button materials on the
                // next update.
                dirtyFlag = true;
            }
        }

        /// <summary>
        /// Handle click event.
        /// </summary>
        /// <param name="sender"></param>
        private void Clicked(BaseControl sender)
        {
            if (sender == CheckboxButton)
            {
                // Going through IsChecked rather than SetChecked, so a click raises Changed.
                IsChecked = !IsChecked;
            }
        }

        #endregion

        #region Interface implementations

        #region Control

        /// <summary>
        /// Handle control dirty flag.
        /// </summary>
        protected internal override void HandleDirtyFlag()
        {
            #region Draw background

            // Set checker background
            if (isChecked)
            {
                // All three button states share one material, so hovering or pressing does not
                // change the look; only the checked state does.
                CheckboxButton.DefaultMaterial = CheckBoxCheckedMaterial;
                CheckboxButton.HoveredMaterial = CheckBoxCheckedMaterial;
                CheckboxButton.PressedMaterial = CheckBoxCheckedMaterial;
            }
            else
            {
                CheckboxButton.DefaultMaterial = CheckBoxBackgroundMaterial;
                CheckboxButton.HoveredMaterial = CheckBoxBackgroundMaterial;
                CheckboxButton.PressedMaterial = CheckBoxBackgroundMaterial;
            }

            #endregion

            // The base stack layout runs after the materials are chosen.
            base.HandleDirtyFlag();
        }

        /// <summary>
        /// Used for the preloading system.
        /// </summary>
        /// <param name="data">Preloadable data set.</param>
        public override void GetPreloadData(BasePreloadData data)
        {
            base.GetPreloadData(data);

            // Materials set to null by LoadFromXml are skipped, so no empty name reaches the
            // preload data.
            if (CheckBoxBackgroundMaterial != null)
            {
                data.AddUIMaterial(CheckBoxBackgroundMaterial.Name);
            }
            if (CheckBoxCheckedMaterial != null)
            {
                data.AddUIMaterial(CheckBoxCheckedMaterial.Name);
            }
        }

        #endregion

        #region Element

        /// <summary>
        /// Assigns references for the items when the UI has been loaded from an UI file and references are created.
        /// </summary>
        public override void AssignReferences()
        {
            base.AssignReferences();

            CheckboxButton = GetChild<Button>("CheckBoxButton");
            if (CheckboxButton != null)
            {
                // Handlers are cleared before Clicked is attached, so reloading the references
                // never subscribes it twice.
                CheckboxButton.RemoveAllEventHandlers();
                CheckboxButton.Released += Clicked;

                CheckboxLabel = GetChild<Label>("CheckBoxLabel");
            }
        }

        /// <summary>
        /// Removes and disposes the element and its children
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            CheckboxButton.Released -= Clicked;
        }

        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Writes custom xml attributes for the checkbox.
        /// </summary>
        /// <param name="parentNode">Parent node where the child nodes are added.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        /// <returns>Control node under the parent node.</returns>
        public override XmlNode SaveToXml(XmlNode parentNode, XmlInfo info)
        {
            XmlNode node = base.SaveToXml(parentNode, info);

            // Data
            IList<Material> tmpMaterials1 = new List<Material>();
            if (CheckBoxBackgroundMaterial != null)
            {
                tmpMaterials1.Add(CheckBoxBackgroundMaterial);
            }
            info.ListToXml(node, CheckBoxBackgroundMaterialProperty, tmpMaterials1);

            IList<Material> tmpMaterials2 = new List<Material>();
            if (CheckBoxCheckedMaterial != null)
            {
                tmpMaterials2.Add(CheckBoxCheckedMaterial);
            }
            info.ListToXml(node, CheckBoxCheckedMaterialProperty, tmpMaterials2);

            // Saved with bool.ToString, "True" or "False", which bool.Parse reads back in
            // LoadFromXml.
            node.AddAttribute(CheckBoxStateProperty, isChecked.ToString());

            return node;
        }

        /// <summary>
        /// Reads the custom xml attributes for the checkbox.
        /// </summary>
        /// <param name="node">Current node where data is read.</param>
        /// <param name="info">Load and save behaviour settings.</param>
        public override void LoadFromXml(XmlNode node, XmlInfo info)
        {
            base.LoadFromXml(node, info);

            IList<Material> tmpMaterials1 = info.ListFromXml<Material>(node, CheckBoxBackgroundMaterialProperty);
            if (tmpMaterials1.Count > 0)
            {
                CheckBoxBackgroundMaterial = tmpMaterials1[0];
            }
            else
            {
                CheckBoxBackgroundMaterial = null;
            }

            IList<Material> tmpMaterials2 = info.ListFromXml<Material>(node, CheckBoxCheckedMaterialProperty);
            if (tmpMaterials2.Count > 0)
            {
                CheckBoxCheckedMaterial = tmpMaterials2[0];
            }
            else
            {
                CheckBoxCheckedMaterial = null;
            }
            // Set directly, so loading never raises Changed. A missing or malformed attribute
            // makes bool.Parse throw.
            isChecked = bool.Parse(node.GetAttribute(CheckBoxStateProperty));
        }

        #endregion

        #endregion
    }
}
