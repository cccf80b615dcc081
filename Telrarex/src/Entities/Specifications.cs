/*
 * Wraps an MText entity as a technical-notes object. It keeps its own text height, background mask
 * and alignment, and UpdateBaseEntity writes them onto the MText whenever one of them or the
 * overall scale is set. Most property accessors call OnProperty first. The text style goes
 * straight to the MText, and the notebook path is only stored. While IsLoading is set, setters
 * store values without touching the MText. Grip, drawing and explode overrides forward to the base
 * wrapper.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Common;
using Telrarex.Entities;
using Telrarex;
using TextEditor = Autodesk.AutoCAD.DatabaseServices.TextEditor;
using TextEditorParagraph = Autodesk.AutoCAD.DatabaseServices.TextEditorParagraph;

namespace Telrarex.Entities
{
	/// <summary>
	/// Κλάση που υλοποιεί διαγραμματικώς τον σημειακό τύπο SPDSSpecifications.
	/// </summary>
	public class Specifications : ExactWrapper<MText>, ISpecifications, IMoniker
	{
		#region Private fields
		private TextAlignmentType _textAlignmentType;

		/// <summary>
		/// The initial value matches the default given in the TextHeight XProperty attribute.
		/// </summary>
		private double _textHeight = 3.5;

		private bool _maskBackground = true;

		/// <summary>
		/// Never written to the MText; only the SpecificationsPath property reads and writes it.
		/// </summary>
		private string _specificationsPath = string.Empty;
		#endregion

		#region Construction / Destruction
		// Entity construction
		public Specifications( Entity acadEnt)
			: base( acadEnt)
		{
		}

		public Specifications( Entity acadEnt, Overrule overrule)
			: base( acadEnt, overrule)
		{
		}
		#endregion
		#region Public properties
		/// <summary>
		/// Identifier of MTextStyle of AutoCAD Entity Text.
		/// </summary>
		public ObjectId TextStyleId
		{
			get
			{
				OnProperty();
				return base.BaseEntity.TextStyleId;
			}
			set
			{
				OnProperty();
				base.BaseEntity.TextStyleId = value;
			}
		}
		/// <summary>
		/// TextStyle name of AutoCAD Entity Text.
		/// </summary>
		public string TextStyleName
		{
			get
			{
				OnProperty();
				return base.BaseEntity.TextStyleName;
			}
			set
			{
				OnProperty();
				// The current style id is passed by reference so SetTextStyleName can replace it.
				// The result is then written back onto the MText.
				ObjectId textStyleId = base.BaseEntity.TextStyleId;
                MLeaderWrapper.SetTextStyleName(value, ref textStyleId, this._acadEnt);
                base.BaseEntity.TextStyleId = textStyleId;
			}
		}

		/// <summary>
		/// Παίρνει ή θέτει τον οριζόντιο και κατακόρυφο προσανατολισμό του κειμένου.
		/// </summary>
		[XProperty(1070, TextAlignmentType.LeftAlignment)]
		public TextAlignmentType TextAlignment
		{
			get
			{
				OnProperty();
				return _textAlignmentType;
			}
			set
			{
				OnProperty();
				_textAlignmentType = value;
				UpdateBaseEntity();
			}
		}
		/// <summary>
		/// Get or Set the height of the text in model units.
		/// </summary>
		[XProperty(1040, 3.5)]
		public double TextHeight
		{
			get
			{
				OnProperty();
				return _textHeight;
			}
			set
			{
				OnProperty();
				// Rejects zero and negative heights, which would give an invisible or inverted
				// MText once multiplied by the scale.
				if (value <= double.Epsilon)
				{
					throw new Autodesk.AutoCAD.Runtime.Exception(
						ErrorStatus.NonPlanarEntity);
				}
				_textHeight = value;
				UpdateBaseEntity();
			}
		}
		/// <summary>
		/// Get or Set a value indicating whether this object's text has background mask.
		/// </summary>
		[XProperty(1071, true)]
		public bool MaskBackground
		{
			get
			{
				OnProperty();
				return _maskBackground;
			}
			set
			{
				OnProperty();
				_maskBackground = value;
				UpdateBaseEntity();
			}
		}
		[XProperty(1000, "")]
		public string SpecificationsPath
		{
			get
			{
				OnProperty();
				return _specificationsPath;
			}
			set
			{
				OnProperty();      
				// Unlike the other setters, nothing is re-synced here, because the path does not
				// affect the MText.
				_specificationsPath = value;
			}
		}

		[XProperty(1040, 1.0)]
		public override double OverallScale
		{
			get
			{
				OnProperty();
				return _overallScale;
			} 
			set
			{
				OnProperty();
				if (value <= double.Epsilon)
				{
					throw new Autodesk.AutoCAD.Runtime.Exception(
						ErrorStatus.NonPlanarEntity);
				}
				// The previous scale is captured before assignment so SubOverallScaleChanged
				// receives both old and new values. That call runs before the MText height is
				// recomputed.
				double oldOverallScale = _overallScale;
				_overallScale = value;
				SubOverallScaleChanged(oldOverallScale, _overallScale);   
				UpdateBaseEntity();
			}
		}
		public override string EntityName 
		{
				get 
				{
					return Telrarex.Properties.Resources.TechnicalNotes;
				}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Copies the stored settings onto the MText. The MText height is the model height times
		/// the overall scale, so 3.5 with scale 2.0 gives 7.0. Called from the setters of
		/// alignment, height, mask and scale.
		/// </summary>
		private void UpdateBaseEntity()
		{
			// Skipped while loading, so fields can be restored in any order without half-applied
			// updates to the entity.
			if (!IsLoading)
			{
				BaseEntity.TextHeight = _textHeight * _overallScale;
				BaseEntity.BackgroundFill = _maskBackground;
				// Alignment.
				TextEditor te = TextEditor.CreateTextEditor((MText)BaseEntity);
                // If no editor can be created, alignment is left unchanged, but height and
                // background fill have already been applied.
                if (te != null)
				{
					// Any alignment value other than center, left or right leaves the paragraphs
					// at Default.
					TextEditorParagraph.AlignmentType al = TextEditorParagraph.AlignmentType.Default;
					if (_textAlignmentType == TextAlignmentType.CenterAlignment)
					{
						al = TextEditorParagraph.AlignmentType.Center;
					}
					else if (_textAlignmentType == TextAlignmentType.LeftAlignment)
					{            
						al = TextEditorParagraph.AlignmentType.Left;
					}
					else if (_textAlignmentType == TextAlignmentType.RightAlignment)
					{
						al = TextEditorParagraph.AlignmentType.Right;
					}
					// The same alignment is set on every paragraph, overriding any per-paragraph
					// alignment in the text.
					foreach (TextEditorParagraph p in te.Paragraphs)
					{
						p.Alignment = al;
					}

					te.Redraw();
					// Closing with ExitSave commits the paragraph changes to the MText; without it
					// the alignment edits would be discarded.
					te.Close(TextEditor.ExitStatus.ExitSave);
				}
			}
		}
		#endregion
		#region Public methods
		public override Guid GetClassID()
		{
			return new Guid(List_of_Guids.SpecificationsGuid);
		}

		public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
		{
			base.GetGripPoints(grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
		}

		public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
		{
			base.MoveGripPointsAt(grips, offset, bitFlags);
		}

		public override bool WorldDraw(WorldDraw wd)
		{
			// The base result is discarded and true is always returned.
			base.WorldDraw(wd);
			return true;
		}

		public override void Explode(DBObjectCollection entitySet)
		{
			base.Explode(entitySet);
		}
		#endregion
	}
}
