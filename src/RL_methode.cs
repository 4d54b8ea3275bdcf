/*
 * Positions and identifies the parts of an RL unit: a line, an MText, and optionally a symbol
 * block reference and a leader polyline, all nested inside a block reference. The home, offset and
 * symbol setters compute positions from the line's end point, LineExtend and the text offsets,
 * multiplied by Scale. The direction of the line (end X greater than start X or not) picks which
 * side of the end point is used. The IsRL overloads test a block definition's extension dictionary
 * for the "MIBEVO-RL2" entry; the unit lookups match nested entities by the integer id their
 * helpers read. Most methods need a caller's top transaction, while the _OCTRX variants open their
 * own.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;

namespace RLmethod
{
	public partial class RL
	{
		/// <summary>
		/// Moves the text back to its default place on the axes whose flags are set, then records
		/// that those axes are no longer overridden. Example: line (0,0)→(10,0), Scale 1,
		/// LineExtend 2, TextXoffset 1, TextYoffset 0.5 gives (7,0.5) with a symbol. Without a
		/// symbol and with text 4 wide it gives (3,0.5). Any exception is swallowed, so the text
		/// may already be moved when the record write fails.
		/// </summary>
		static void SetRLTextHome_OnlyText(RLsettings.RLProperties rlProperties, Line _line,
				MText mText, BlockReference symbolRef, bool setXhome, bool setYhome)
		{
			// Nothing to reset, so neither the text nor the override record is touched.
			if (!setXhome && !setYhome)
				return;
			double deltaX;
			double xoffset, yoffset;
			double lineExtend;
			double dx;
			Extents3d extents;
			double deltaMtextX;
			RLsettings.RLUnitOverride rlUnitOverride;

			// The sign of deltaX decides whether the text sits before or past the end point; a
			// vertical line (deltaX 0) takes the else branches.
			deltaX = _line.EndPoint.X - _line.StartPoint.X;
			// Stored offsets are in unscaled units; all geometry here is multiplied by Scale,
			// while the override record below keeps the unscaled values.
			xoffset = rlProperties.TextXoffset * rlProperties.Scale;
			yoffset = rlProperties.TextYoffset * rlProperties.Scale;
			lineExtend = rlProperties.LineExtend * rlProperties.Scale;
			try {
				if (rlProperties.HasSymbol) {
					if (deltaX > 0) {
						if (setXhome && setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X -
							    lineExtend -
							    xoffset, _line.EndPoint.Y + yoffset, 0);
						} else if (setXhome && !setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X - lineExtend -
							    xoffset, mText.Location.Y, 0);
						} else if (!setXhome && setYhome) {
							mText.Location = new Point3d(mText.Location.X,
							    _line.EndPoint.Y + yoffset, 0);
						}
					} else {
						if (setXhome && setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X +
							    lineExtend - xoffset, _line.EndPoint.Y +
							    yoffset, 0);
						} else if (setXhome && !setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X + lineExtend -
							    xoffset, mText.Location.Y, 0);
						} else if (!setXhome && setYhome) {
							mText.Location = new Point3d(mText.Location.X,
							    _line.EndPoint.Y + yoffset, 0);
						}
					}
				} else {
					// Without a symbol the text's own width is taken into account, so the measured
					// extents must be current.
					extents = mText.GeometricExtents;
					deltaMtextX = Math.Abs(extents.MaxPoint.X - extents.MinPoint.X);
					if (deltaX > 0) {
						if (setXhome && setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X -
							    lineExtend - (xoffset + deltaMtextX), _line.EndPoint.Y +
							    yoffset, 0);
						} else if (setXhome && !setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X - lineExtend -
							    (xoffset + deltaMtextX), mText.Location.Y, 0);
						} else if (!setXhome && setYhome) {
							mText.Location = new Point3d(mText.Location.X,
							    _line.EndPoint.Y + yoffset, 0);
						}
					} else {
						// For a right-to-left line without a symbol, xoffset is added rather than
						// subtracted, moving the text further beyond the extended end.
						if (setXhome && setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X + lineExtend +
							    xoffset, _line.EndPoint.Y + yoffset, 0);
						} else if (setXhome && !setYhome) {
							mText.Location = new Point3d(_line.EndPoint.X + lineExtend +
							    xoffset, mText.Location.Y, 0);
						} else if (!setXhome && setYhome) {
							mText.Location = new Point3d(mText.Location.X,
							    _line.EndPoint.Y + yoffset, 0);
						}
					}
				}
				// The override record is read after the move and rewritten with only the reset
				// axes changed, so an override on the other axis is kept.
				rlUnitOverride = GetRLUnitOverride(_line, mText, symbolRef, null, rlProperties);
				if (setXhome) {
					rlUnitOverride.TextXPosition = rlProperties.TextXoffset;
					rlUnitOverride.IsTextXPositionOverride = false;
				}
				if (setYhome) {
					rlUnitOverride.TextYPosition = rlProperties.TextYoffset;
					rlUnitOverride.IsTextYPositionOverride = false;
				}
				WrightXRecordRLUnit(symbolRef, rlUnitOverride);
			} catch {
			}
		}

		/// <summary>
		/// Measures the text's current offset relative to the symbol reference's position as {x,
		/// y}, in drawing units (not divided by Scale). With Scale 1 and an unchanged text width,
		/// feeding the result into SetRLTextXYOffset puts the text back where it was. On any
		/// exception, including a null symbRef, it returns {0, 0}.
		/// </summary>
		static double[] GetRLTextXYOffset(Line _line, MText mText, BlockReference symbRef, RLsettings.RLProperties rlProperties)
		{
			double[] res = new double[2];
			double deltaX;
			Extents3d extents;
			double deltaMtextX;

			deltaX = _line.EndPoint.X - _line.StartPoint.X;
			try {
				if (rlProperties.HasSymbol) {
					// The X offset is measured leftward from the symbol (positive when the text is
					// left of it), matching the subtraction in SetRLTextXYOffset.
					res[0] = symbRef.Position.X - mText.Location.X;
					res[1] = mText.Location.Y - symbRef.Position.Y;
				} else {
					extents = mText.GeometricExtents;
					deltaMtextX = Math.Abs(extents.MaxPoint.X -
					    extents.MinPoint.X);
					if (deltaX > 0) {
						// For a left-to-right line the text width is removed so the offset refers
						// to the text's side facing the symbol; e.g. symbol X 10, text X 3, width
						// 4 gives 3.
						res[0] = symbRef.Position.X -
						mText.Location.X - deltaMtextX;
						res[1] = mText.Location.Y -
						symbRef.Position.Y;
					} else {
						res[0] = mText.Location.X -
						symbRef.Position.X;
						res[1] = mText.Location.Y -
						symbRef.Position.Y;
					}
				}
				return res;
			}
			catch {
				return res;
			}
		}

		static void SetRLTextXYOffset(Line _line, MText mText,
				BlockReference symbRef, RLsettings.RLProperties rlProperties, double offsetX,
				double offsetY)
		{
			// res is not used; the method only moves the text.
			double[] res = new double[2];
			double deltaX;
			Extents3d extents;
			double deltaMtextX;

			deltaX = _line.EndPoint.X - _line.StartPoint.X;
			try {
				// Offsets are multiplied by Scale here, so they are expected in unscaled units,
				// unlike the raw values GetRLTextXYOffset returns.
				if (rlProperties.HasSymbol) {
					mText.Location = new Point3d(symbRef.Position.X - offsetX * rlProperties.Scale,
					    symbRef.Position.Y + offsetY * rlProperties.Scale, 0);
				} else {
					extents = mText.GeometricExtents;
					deltaMtextX = Math.Abs(extents.MaxPoint.X -
					    extents.MinPoint.X);
					if (deltaX > 0) {
						mText.Location = new Point3d(symbRef.Position.X - deltaMtextX - offsetX *
						rlProperties.Scale, symbRef.Position.Y + offsetY *
						rlProperties.Scale, 0);
					} else {
						mText.Location = new Point3d(symbRef.Position.X + offsetX *
						rlProperties.Scale, symbRef.Position.Y + offsetY *
						rlProperties.Scale, 0);
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Places the symbol at the line's end point pulled back toward the start by
		/// LineExtend·Scale; e.g. end X 10, LineExtend 2, Scale 1 gives X 8 for a left-to-right
		/// line, X 12 otherwise. Z is forced to 0 and errors are ignored.
		/// </summary>
		static void SetRLSymbolHome(RLsettings.RLProperties rlProperties, Line _line,
				BlockReference symbolRef)
		{
			double lineExtend;
			double deltaX;

			try {
				lineExtend = rlProperties.LineExtend * rlProperties.Scale;

				deltaX = _line.EndPoint.X - _line.StartPoint.X;
				if (deltaX > 0) {
					symbolRef.Position = new Point3d(_line.EndPoint.X - lineExtend, _line.EndPoint.Y, 0);
				} else {
					symbolRef.Position = new Point3d(_line.EndPoint.X + lineExtend, _line.EndPoint.Y, 0);
				}
			} catch {
			}
		}

		/// <summary>
		/// The three IsRL overloads need the caller's top transaction. Without one they show an
		/// alert and throw, and the throw happens outside the try. Any other failure, such as a
		/// failed cast leaving null, yields false.
		/// </summary>
		public static bool IsRL(BlockReference bref)
		{
			Database db;
			Transaction tr;
			bool res;
			BlockTableRecord btrec;

			res = false;
			db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.TopTransaction;
			if (tr == null) {
				Application.ShowAlertDialog("No transaction IsRL-bref");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				try {
					{
						// The reference itself carries no marker; the test is made on the block
						// definition it points to.
						btrec = tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
						res = IsRL(btrec);
					}
					return res;
				} catch {
					return false;
				}
			}
		}

		public static bool IsRL(ObjectId btrecId)
		{
			Database db;
			Transaction tr;
			BlockTableRecord btrec;
			bool res;

			res = false;
			db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.TopTransaction;
			if (tr == null) {
				Application.ShowAlertDialog("No transaction IsRL-id");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				try {
					{
						btrec = tr.GetObject(btrecId, OpenMode.ForRead) as BlockTableRecord;
						res = IsRL(btrec);
					}
					return res;
				} catch {
					return false;
				}
			}
		}

		public static bool IsRL(BlockTableRecord btrec)
		{
			Database db;
			Transaction tr;
			DBDictionary extdict;
			bool res;

			res = false;
			db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.TopTransaction;
			if (tr == null) {

				Application.ShowAlertDialog("No transaction IsRL-btr");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				try {
					{
						// A definition without an extension dictionary cannot carry the marker, so
						// res stays false.
						if (btrec.ExtensionDictionary != ObjectId.Null) {
							extdict = tr.GetObject(btrec.ExtensionDictionary, OpenMode.ForRead, false) as
							DBDictionary;
							if (extdict.Contains("MIBEVO-RL2"))
								res = true;
						}
					}
					return res;
				} catch {
					return false;
				}
			}
		}

		/// <summary>
		/// Variants usable without an outer transaction: each starts an open-close transaction of
		/// its own and returns false on any error.
		/// </summary>
		public static bool IsRL_OCTRX(BlockReference bref)
		{
			Database db;
			bool res;

			db = HostApplicationServices.WorkingDatabase;
			res = false;
			try {
				using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
				{
					BlockTableRecord btrec = tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
					if (btrec.ExtensionDictionary != ObjectId.Null) {
						DBDictionary extdict = tr.GetObject(btrec.ExtensionDictionary, OpenMode.ForRead, false) as
						DBDictionary;
						if (extdict.Contains("MIBEVO-RL2"))
							res = true;
					}
					tr.Commit();
				}
				return res;
			} catch {
				return false;
			}
		}

		public static bool IsRL_OCTRX(ObjectId btrecId)
		{
			Database db;
			bool res;

			db = HostApplicationServices.WorkingDatabase;
			res = false;
			try {
				using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
				{
					BlockTableRecord btrec = tr.GetObject(btrecId, OpenMode.ForRead) as BlockTableRecord;
					// Passes the record to the BlockTableRecord overload, which opens a further
					// open-close transaction of its own for the dictionary lookup.
					res = IsRL_OCTRX(btrec);
				}
				return res;
			} catch {
				return false;
			}
		}

		public static bool IsRL_OCTRX(BlockTableRecord btrec)
		{
			Database db;
			bool res;

			db = HostApplicationServices.WorkingDatabase;
			res = false;
			try {
				using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
				{
					if (btrec.ExtensionDictionary != ObjectId.Null) {
						DBDictionary extdict = tr.GetObject(btrec.ExtensionDictionary, OpenMode.ForRead, false) as
						DBDictionary;
						if (extdict.Contains("MIBEVO-RL2"))
							res = true;
					}
				}
				return res;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Finds which RL unit lies under pickPoint by running a nested-entity selection at that
		/// point without user input. It returns the unit id, or -1 on a selection error, a non-RL
		/// entity, or any exception. The bref parameter is not used.
		/// </summary>
		public static int GetSelectedRLUnitId(Point3d pickPoint, BlockReference bref)
		{
			Document doc;
			Database db;
			Editor ed;
			PromptNestedEntityOptions peo;
			PromptNestedEntityResult per;

			ObjectId[] objIds;
			ObjectId id;
			DBObject obj;
			BlockReference symbRef;
			Entity ent;

			int rlUnitId = -1;

			doc = Application.DocumentManager.MdiActiveDocument;
			db = doc.Database;
			ed = doc.Editor;
			peo = new PromptNestedEntityOptions("");
			peo.NonInteractivePickPoint = pickPoint;
			peo.UseNonInteractivePickPoint = true;
			per = ed.GetNestedEntity(peo);
			id = per.ObjectId;

			// Only the Error status returns early; other statuses go on to the container check
			// below.
			if (per.Status == PromptStatus.Error)
				return rlUnitId; // -1
			Transaction tr = db.TransactionManager.TopTransaction;
			if (tr == null) {

				Application.ShowAlertDialog("No transaction GetSelectedRLUnitId");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				try {
					{
						objIds = per.GetContainers();
						// Two containers mean the picked entity lies inside a block nested in the
						// outer block; the code treats the first container as the symbol
						// reference.
						if (objIds.Length == 2) {
							obj = tr.GetObject(objIds[0], OpenMode.ForRead);
							if (!(obj is BlockReference)) {
								obj.Dispose();
								return rlUnitId; // -1
							}
							symbRef = obj as BlockReference;
							if (IsRLSymbol(symbRef)) {
								rlUnitId = GetRLSymbolId(symbRef);
								obj.Dispose();
								symbRef.Dispose();
							}
						} else {
							// Otherwise the picked entity is read directly and tested as an RL
							// line, text or leader; other entity types leave the id at -1.
							ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
							if (ent is Line) {
								if (IsRLLine(ent as Line)) {
									rlUnitId = GetRLLineId(ent as Line);
								}
							} else if (ent is MText) {
								if (IsRLText(ent as MText)) {
									rlUnitId = GetRLTextId(ent as MText);
								}
							} else if (ent is Polyline) {
								if (IsRLLeader(ent as Polyline)) {
									rlUnitId = GetRLLeaderId(ent as Polyline);
								}
							}
						}
					}
					return rlUnitId;
				} catch {
					return -1; // -1
				}
			}
		}

		/// <summary>
		/// Highlights each part of one unit inside bref by giving a two-step path (outer reference,
		/// nested entity), so only that part highlights rather than the whole block. Line and text
		/// are highlighted unconditionally; symbol and leader are highlighted only when found.
		/// </summary>
		public static void HighlightRLUnit(int rlUnitId, BlockReference bref)
		{
			RLsettings.RLUnitComponents rlUnitComponents;
			Line rlLine;
			MText rlText;
			BlockReference rlSymbol;
			Polyline rlLeader;

			ObjectId[] ids;
			SubentityId subId;
			FullSubentityPath path;

			rlUnitComponents = GetRLUnitComponents(rlUnitId, bref);
			rlLine = rlUnitComponents.RLLine;
			rlText = rlUnitComponents.RLText;
			rlSymbol = rlUnitComponents.RLSymbol;
			rlLeader = rlUnitComponents.RLLeader;

			ids = new ObjectId[2] {
				bref.Id,
				rlLine.Id
			};
			// A Null subentity type addresses the nested entity as a whole.
			subId = new SubentityId(SubentityType.Null, IntPtr.Zero);
			path = new FullSubentityPath(ids, subId);
			bref.Highlight(path, false);

			ids = new ObjectId[2] {
				bref.Id,
				rlText.Id
			};
			path = new FullSubentityPath(ids, subId);
			bref.Highlight(path, false);

			if (rlSymbol != null) {
				ids = new ObjectId[2] {
					bref.Id,
					rlSymbol.Id
				};
				path = new FullSubentityPath(ids, subId);
				bref.Highlight(path, false);
			}

			if (rlLeader != null) {
				ids = new ObjectId[2] {
					bref.Id,
					rlLeader.Id
				};
				path = new FullSubentityPath(ids, subId);
				bref.Highlight(path, false);
			}
		}

		/// <summary>
		/// Collects the parts of unit RLUnitId by scanning every entity in bref's block definition
		/// and opening each for write, so the caller can modify them. When several entities of one
		/// kind share the id, the last one scanned is kept. Parts not found stay null. There is no
		/// try block, so errors propagate to the caller.
		/// </summary>
		public static RLsettings.RLUnitComponents GetRLUnitComponents(int RLUnitId, BlockReference bref)
		{
			Database db;
			Transaction tr;
			RLsettings.RLUnitComponents rlUnitComponents;

			Line rlLine;
			MText rlText;
			BlockReference rlSymbol;
			Polyline rlLeader;

			BlockTableRecord btrec;
			ObjectId id;
			Entity ent;

			db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.TopTransaction;
			if (tr == null) {
				Application.ShowAlertDialog("No transaction GetRLUnitComponents");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				rlUnitComponents = null;
				{
					btrec = tr.GetObject(bref.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

					rlLine = null;
					rlText = null;
					rlSymbol = null;
					rlLeader = null;
					foreach (ObjectId tmpId in btrec) {
						ent = tr.GetObject(tmpId, OpenMode.ForWrite) as Entity;
						if (ent is Line) {
							if (IsRLLine(ent as Line)) {
								if (GetRLLineId(ent as Line) == RLUnitId) {
									rlLine = ent as Line;
								}
							}
						} else if (ent is MText) {
							if (IsRLText(ent as MText)) {
								if (GetRLTextId(ent as MText) == RLUnitId) {
									rlText = ent as MText;
								}
							}
						} else if (ent is BlockReference) {
							if (IsRLSymbol(ent as BlockReference)) {
								if (GetRLSymbolId(ent as BlockReference) == RLUnitId) {
									rlSymbol = ent as BlockReference;
								}
							}
						} else if (ent is Polyline) {
							if (IsRLLeader(ent as Polyline)) {
								if (GetRLLeaderId(ent as Polyline) == RLUnitId) {
									rlLeader = ent as Polyline;
								}
							}
						}
					}
					rlUnitComponents = new RLsettings.RLUnitComponents(rlLine,
					    rlText,
					    rlSymbol,
					    rlLeader,
					    RLUnitId);
				}
				return rlUnitComponents;
			}
		}

		/// <summary>
		/// Assigns the block reference's position to itself inside the caller's top transaction;
		/// the reference is first opened for write so the property set is allowed. Errors other
		/// than a missing transaction are ignored.
		/// </summary>
		public static void RedrawRL(BlockReference bref)
		{
			Database db;
			Transaction tr;
			Entity ent;

			db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.TopTransaction;
			if (tr == null) {

				Application.ShowAlertDialog("No transaction RedrawRL");
				throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NoActiveTransactions);
			} else {
				try {
					{
						ent = tr.GetObject(bref.Id, OpenMode.ForWrite) as Entity;
						bref.Position = bref.Position;
					}
				} catch {
				}
			}
		}
	}
}
