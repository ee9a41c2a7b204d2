/*
 * Builds and queries a flat tree of IFC objects read from a VectorDraw IFC document held by a
 * vdDocument. Load walks the project, site, buildings, storeys and products into IfcModelTree,
 * where each node points to its parent by Id. It also inserts a synthetic IfcTypeDef node that
 * groups products of one IFC type under the same parent. The other queries all read IfcModelTree,
 * so Load must run first: per-type trees and spatial-node lists are cloned and cached, property
 * lists are collected once per type, and ApplyFilter sets tri-state check marks through the tree.
 */
namespace evtaNor {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Security;

	using DevExpress.Utils.Extensions;

	using bririzoLib;

	using ILVSLib;

	using VectorDraw.Professional.Constants;
	using VectorDraw.Professional.vdCollections;
	using VectorDraw.Professional.vdObjects;
	using VectorDraw.Professional.Utilities;
	using System.Windows.Forms;

	using vdIFC;
	using System.Windows.Forms.VisualStyles;

	public class IfcModel : IIfcModel, INotificationClient {

		/// <summary>
		/// Type name given to the synthetic grouping nodes added by AddIfcTypes; their Name holds
		/// the grouped IFC type and their IfcObj is null.
		/// </summary>
		public static string IfcTypeDef = "IfcTypeDef"; 
		public LengthUnits Unit;
	    /// <summary>
	    /// Name of the computed-property group that AdjustNumericProps adds to the numeric property
	    /// list, with a Count entry under it.
	    /// </summary>
	    public static string CalculatedProps = "Alc_Calculated";
	    public static string BaseQuantities = "BaseQuantities";

		private IfcObject.NeedRedrawEventHandler m_OnNeedRedraw;

		private IProjectDomainExt m_Proj;
		private vdDocument m_Doc;

		// holds already loaded types, used for poperties value search
		private List<string> m_TypesLoaded = new List<string>();
		private List<string> m_NumericTypesLoaded = new List<string>();
		/// <summary>
		/// Entries for all IFC types share one list, so every reader filters by IfcType;
		/// m_PropsList pairs with m_TypesLoaded and m_NumericPropsList with m_NumericTypesLoaded.
		/// </summary>
		private List<IIfcObjectProp>  m_PropsList = new List<IIfcObjectProp>();
		private List<IIfcObjectProp>  m_NumericPropsList = new List<IIfcObjectProp>();

		/// <summary>
		/// Highest Id handed out so far; real objects raise it to their handle id, and synthetic
		/// nodes take the next value above it.
		/// </summary>
		private ulong m_MaxId = 0;

        /// <summary>
        /// Per-type trees from BuildIfcTypeTree, keyed by IFC type name and built once per name.
        /// </summary>
        private Dictionary<string, BindingList<IIfcObject>> m_IfcTypesTrees = new Dictionary<string, BindingList<IIfcObject>>();
		private BindingList<IIfcObject> m_IfcNoElementsTree;

		public Guid NtfctnClientId {
			get { return new Guid("{AC6C7C42-318C-471E-90FE-265CFA6F9EB8}"); }
		}

		public Guid NtfctnGroupId {
			get { return m_Proj.ProjGID; }
		}

		public NotificationClientClass NtfctnClass {
			get { return NotificationClientClass.Mechanical; }
		}

		public ulong RootId { get; set; }

		public Guid ModelId { get; set; }

		public BindingList<IIfcObject> IfcModelTree { get; set; }
		/// <summary>
		/// Built on first read from IfcModelTree and then kept.
		/// </summary>
		public BindingList<IIfcObject> IfcNonElementsTree {
			get {
				if (m_IfcNoElementsTree == null)
					m_IfcNoElementsTree = new BindingList<IIfcObject>(GetIfcNonElementsTree());
				return m_IfcNoElementsTree;
			}
		}

		public IfcModel(IProjectDomainExt proj, vdDocument doc, Guid modelId) {
			m_Proj = proj;
			m_Doc = doc;
			ModelId = modelId;
		}

		[SecuritySafeCritical]
		public void Load(vdIFCComponent vdIfcComp) {
			// The sort key joins the ulong ParentId and the type name as a string, so order is
			// textual: parent 10 with IfcWall gives 10IfcWall, which sorts before 9IfcDoor. A null
			// result from the loader becomes an empty tree.
			IfcModelTree = new BindingList<IIfcObject>((Load(vdIfcComp, string.Empty) ?? new List<IIfcObject>()).OrderBy(p => p.ParentId + p.IfcType).ToList());
		}

		[SecuritySafeCritical]
		private List<IIfcObject> Load(vdIFCComponent vdIfcComp, string ifcType = "") {
			var ifcObjects = new List<IIfcObject>();
			var c = Cursor.Current;
			try {
				Cursor.Current = Cursors.WaitCursor;
				m_OnNeedRedraw = null;
				if (m_Doc == null || m_Doc.Model.Entities.Count == 0)
					return null;
				if (vdIfcComp == null || vdIfcComp.Site == null)
					return null;
				var doc = m_Doc.Model.Entities[0] as vdIFCDocument;
				if (doc == null)
					return null;
				var docName = vdGlobals.GetFileName(doc.IFCFileName);
				Unit = doc.LUnits;

				var project = doc.Project;
				// The project's handle becomes RootId, where ApplyFilter starts; the project is
				// stored with parent 0, the value at which BuildIfcTypeTree's upward walk stops.
				RootId = project.HandleId;
				AddObject(ifcObjects, new IfcObject(0, typeof(IfcProject).Name, project.Name, project.Description, project));

				var site = doc.Project.Site;
				AddObject(ifcObjects, new IfcObject(project.HandleId, typeof(IfcSite).Name, site.Name, site.Description, site));
					
				var types = new List<IfcTypeObject>();
				foreach (var building in site.Buildings) {
					AddObject(ifcObjects, new IfcObject(site.HandleId, typeof(IfcBuilding).Name, building.Name, building.Description, building));

					foreach (var storey in building.BuildingStoreys) {
						AddObject(ifcObjects, new IfcObject(building.HandleId, typeof(IfcBuildingStorey).Name, storey.Name, storey.Description, storey));

						foreach (vdIFCProduct product in storey.Products) {
							AddProduct(ifcObjects, types, storey.HandleId, product);
						}
					}
				}

				// In case if site contains products
				foreach (vdIFCProduct product in site.Products)
					if (product.IFCGlobalId != site.IFCGlobalId)
						AddProduct(ifcObjects, types, site.HandleId, product);

				// Grouping nodes are added only after every product, so their Ids, taken from
				// m_MaxId, lie above every handle id seen in this load.
				AddIfcTypes(ifcObjects, types);
			} finally {
				Cursor.Current = c;
			}
			return ifcObjects;
		}

		[SecuritySafeCritical]
		private void AddIfcTypes(List<IIfcObject> ifcObjects, List<IfcTypeObject> ifcTypesAdded) {
			foreach (var kv in ifcTypesAdded) {
				var ifcTypeObj = AddObject(ifcObjects, new IfcObject(kv.ParentId, IfcTypeDef, kv.IfcType, string.Empty, null));
				// Moves every object with that parent and type under the new grouping node; the
				// node itself does not match because its own type is IfcTypeDef. Example: walls
				// under storey 40 move to the type node, whose parent is 40.
				ifcObjects.Where(obj => obj.ParentId == kv.ParentId && obj.IfcType == kv.IfcType).ForEach(o => o.ParentId = ifcTypeObj.Id);
			}
		}

		[SecuritySafeCritical]
		private void AddProduct(List<IIfcObject> ifcObjects, List<IfcTypeObject> ifcTypesAdded, ulong parentId, vdIFCProduct product) {
			var ifctype = product.IFCType;
			// Records each (type, parent) pair once, so AddIfcTypes creates one grouping node per
			// storey or site and IFC type.
			var ifctypeCrnt = ifcTypesAdded.Where(o => o.IfcType == ifctype && o.ParentId == parentId).FirstOrDefault();
            if (ifctypeCrnt == null)
				ifcTypesAdded.Add(new IfcTypeObject { IfcType = product.IFCType, ParentId = parentId });
			AddObject(ifcObjects, new IfcObject(parentId, product.IFCType, product.Name, product.Description, product));
		}

		[SecuritySafeCritical]
		private IIfcObject AddObject(List<IIfcObject> ifcObjects, IfcObject obj) {
			// Objects backed by a VectorDraw object keep its handle id; objects without one get a
			// fresh id by pre-incrementing m_MaxId.
			if (obj.IfcObj != null) {
				obj.Id = (obj.IfcObj as vdObject).HandleId;
				obj.OnNeedRedraw += m_OnNeedRedraw;
				if (obj.Id > m_MaxId)
					m_MaxId = obj.Id;
			} else
				obj.Id = ++m_MaxId;
			ifcObjects.Add(obj);
			return obj;
		}

		public BindingList<IIfcObject> GetIfcTypeTree(string ifcType) {
			BindingList<IIfcObject> typeTree = null;
			if (!m_IfcTypesTrees.TryGetValue(ifcType, out typeTree)) {
				typeTree = BuildIfcTypeTree(ifcType);
				m_IfcTypesTrees.Add(ifcType, typeTree);
			}
			return typeTree;
		}

        /// <summary>
        /// Builds a tree for one IFC type from clones of its objects plus clones of their spatial
        /// ancestors, leaving out the grouping nodes.
        /// </summary>
        private BindingList<IIfcObject> BuildIfcTypeTree(string ifcType) {
            var typeTree = new BindingList<IIfcObject>();
            var types = IfcModelTree.Where(p => p.IfcType == ifcType).OrderBy(p => p.ParentId);

            ulong parentIdRef = 0;
            ulong lastIfcTypeId = 0;
            foreach (var typeObj in types) {
                    
                var item = typeObj.Clone();
                typeTree.Add(item);               
                
                var nodeId = typeObj.ParentId;
                // The ancestor walk runs only when the parent changes, and items are ordered by
                // ParentId, so items sharing a grouping node trigger it once. Example: for
                // grouping node 105 with parent storey 40, lastIfcTypeId becomes 40, then storey,
                // building, site and project are cloned in until parent 0.
                if (parentIdRef == 0 || parentIdRef != nodeId) {
                    parentIdRef = nodeId;
					if (typeTree.Where(p => p.Id == nodeId).Count() == 0)
						while (nodeId != 0) {
							var nodeParent = IfcModelTree.Where(p => p.Id == nodeId).FirstOrDefault();
							if (typeTree.Where(p => p.Id == nodeId).Count() == 0) {
	                            if (nodeParent.IfcType != IfcModel.IfcTypeDef)
	                                typeTree.Add(nodeParent.Clone());
	                            else
	                                lastIfcTypeId = nodeParent.ParentId;
	                        }
	                        nodeId = nodeParent.ParentId;
						}
                }
                // Each item is placed under the storey or site above its grouping node; that
                // ancestor's clone keeps its original ParentId, which links the chain.
                item.ParentId = lastIfcTypeId;
			}
            return typeTree;
        }

		[SecuritySafeCritical]
		private List<IIfcObjectProp> BuildTypeProps(string ifcType, IfcObjectPropType propsType) {
			List<string> typesLoaded;
            List<IIfcObjectProp> propsList;
            if (propsType == IfcObjectPropType.ListOfValues) {
                typesLoaded = m_TypesLoaded;
                propsList = m_PropsList;
            }
            else {
                typesLoaded = m_NumericTypesLoaded;
                propsList = m_NumericPropsList;
            }
            if (typesLoaded.IndexOf(ifcType) >= 0) {
				return propsList;
			}
			var c = Cursor.Current;
			try {
				Cursor.Current = Cursors.WaitCursor;
				var objects = IfcModelTree.Where(p => p.IfcType == ifcType).ToList();
				foreach (IfcObject ifcObj in objects) {
					foreach (vdIFCProperties grp in ifcObj.IfcObj.PropertiesGroup) {
						if (string.IsNullOrEmpty(grp.Name)) {
							continue;
						}
						var cnt = 0;
						foreach (vdXProperty prop in grp.Properties) {
							if (!string.IsNullOrEmpty(prop.Name)) {
								cnt++;
								var name = grp.Name + "." + prop.Name;
								// Adds an entry only when none of this type has the same name, so
								// the value type comes from the first object that has the
								// property.
								if (propsList.Where(tp => tp.IfcType == ifcType && tp.Name == name).ToList().Count == 0)
									propsList.Add(new IfcObjectProp(ifcType, IfcObjectProp.GetPropType(prop.PropValue), IfcObjectPropSource.Object, name));
							}
						}
						// A group with no named properties gets no group entry.
						if (cnt > 0) {
							var name = grp.Name;
							var lp = propsList.Where(tp => tp.IfcType == ifcType && tp.Name == name);
							if (lp.ToList().Count == 0)
								propsList.Add(new IfcObjectProp(ifcType, IfcObjectPropType.Group, IfcObjectPropSource.Object, name));
						}
					}
				}
				// Runs before the type is marked loaded, so the calculated entries are added once
				// per type; an exception leaves the type unmarked.
				if (propsType == IfcObjectPropType.ListOfValuesNumerOrGroup) {
					AdjustNumericProps(ifcType, propsList);
				}
				typesLoaded.Add(ifcType);
				return propsList;
			} finally {
				Cursor.Current = c;
			}
		}

		/// <summary>
		/// Ensures the Alc_Calculated group exists with Calculated source, adds its Count number
		/// entry, and marks an existing BaseQuantities group as Calculated without adding one when
		/// absent.
		/// </summary>
		private void AdjustNumericProps(string ifcType, List<IIfcObjectProp> propsList) {
			var bq = propsList.Where(tp => tp.IfcType == ifcType && tp.Name == CalculatedProps).FirstOrDefault();
			if (bq == null)
				propsList.Add(new IfcObjectProp(ifcType, IfcObjectPropType.Group, IfcObjectPropSource.Calculated, CalculatedProps));
			else if (bq.PropSource != IfcObjectPropSource.Calculated)
				bq.PropSource = IfcObjectPropSource.Calculated;
			var name1 = CalculatedProps + ".Count";
			propsList.Add(new IfcObjectProp(ifcType, IfcObjectPropType.ListOfValuesNumber, IfcObjectPropSource.Calculated, name1));

			bq = propsList.Where(tp => tp.IfcType == ifcType && tp.Name == BaseQuantities).FirstOrDefault();
			if (bq != null && bq.PropSource != IfcObjectPropSource.Calculated)
				bq.PropSource = IfcObjectPropSource.Calculated;

		}

		/// <summary>
		/// True only for numeric-list entries whose source is Calculated, such as Alc_Calculated,
		/// Alc_Calculated.Count or a BaseQuantities group.
		/// </summary>
		public bool PropIsCalculated(string propName, string ifcType) {
			var plist = BuildTypeProps(ifcType, IfcObjectPropType.ListOfValuesNumerOrGroup);
			var prp = plist.Where(tp => tp.IfcType == ifcType && tp.Name == propName).FirstOrDefault();
			if (prp != null && prp.PropSource == IfcObjectPropSource.Calculated)
				return true;
			return false;
		}

		public List<IIfcObjectProp> GetTypeProps(string ifcType) {
			var plist = BuildTypeProps(ifcType, IfcObjectPropType.ListOfValues);
			var result = plist.Where(p => p.IfcType == ifcType).ToList();
			return result;
		}

		public List<IIfcObjectProp> GetNumericTypeProps(string ifcType) {
			var plist = BuildTypeProps(ifcType, IfcObjectPropType.ListOfValuesNumerOrGroup);
			// Groups are kept whatever they contain, so a group of text-only properties still
			// appears.
			var result = plist.Where(p => p.IfcType == ifcType && (p.Type == IfcObjectPropType.ListOfValuesNumber || p.Type == IfcObjectPropType.Group)).ToList();
			return result;
		}

		public IIfcObjectProp GetProp( string ifcType, string name) {
			var plist = BuildTypeProps(ifcType, IfcObjectPropType.ListOfValues);
			var result = plist.Where(p => p.IfcType == ifcType && p.Name == name).ToList();
			// Returns null when no entry or more than one entry matches.
			return result.Count == 1 ? result[0] : null;
		}

		[SecuritySafeCritical]
		private List<string> GetPropValues(List<IIfcObject> objs, string grpName, string propName) {
			List<string> result = new List<string>();
			foreach (IfcObject o in objs) {
				var pf = o.IfcObj.PropertiesGroup.FindName(grpName);
				if (pf != null) {
					var p = pf.Properties.FindName(propName);
					if (p != null) {
						var val = p.PropValue == null ? null : p.PropValue.ToString();
						if (!string.IsNullOrEmpty(val) && result.IndexOf(val) < 0)
							result.Add(val);
					}
				}
			}
			return result;
		}

		[SecuritySafeCritical]
		public string GetPropValue(IIfcObject obj, string grpName, string propName) {
			// Returns an empty string when the group or property is missing or the value is null,
			// so callers cannot tell these cases apart.
			var pf = (obj as IfcObject).IfcObj.PropertiesGroup.FindName(grpName);
			if (pf != null) {
				var p = pf.Properties.FindName(propName);
				if (p != null)
					return p.PropValue == null ? string.Empty : p.PropValue.ToString();
			}
			return string.Empty;
		}

		public BindingList<IIfcObjectType> GroupByType(bool elementsOnly) {
			// FilteredCount starts equal to Count and every type starts selected; with
			// elementsOnly false, spatial and grouping nodes are counted too.
			var result = IfcModelTree.Where(p => p.IsElement || !elementsOnly).GroupBy(p => p.IfcType).Select(grp => new IfcObjectType { IfcType = grp.Key, Count = grp.Count(), FilteredCount = grp.Count(), IsSelected = true }).OrderBy(p => p.IfcType);
			return new BindingList<IIfcObjectType>(result.ToList<IIfcObjectType>());
		}

		// to show in the gui
		public List<IIfcObject> GetIfcElementTypeTree(string ifcElementType) {
			// Membership uses IndexOf on this joined string, so any type name found anywhere
			// inside it matches.
			var ifcTypes = typeof(IfcProject).Name + ";" + typeof(IfcSite).Name + ";" + typeof(IfcBuilding).Name + ";" + typeof(IfcBuildingStorey).Name + ";" + IfcTypeDef;
			return IfcModelTree.Where(p => p.IfcType == ifcElementType || ifcTypes.IndexOf(p.IfcType) >= 0).ToList();
		}

		// to place in the name and type selection node
		private List<IIfcObject> GetIfcNonElementsTree() {
			var ifcNonElements = typeof(IfcProject).Name + ";" + typeof(IfcSite).Name + ";" + typeof(IfcBuilding).Name + ";" + typeof(IfcBuildingStorey).Name;
			// Returns clones, so edits to these nodes do not reach IfcModelTree.
			var tmp = IfcModelTree.Where(p => ifcNonElements.IndexOf(p.IfcType) >= 0).OrderBy(p => p.Name).ToList();
			var result = new List<IIfcObject>();
			foreach (var o in tmp) {
				result.Add(o.Clone());
			}
			return result;
		}

		/// <summary>
		/// Sets tri-state Checked values bottom-up from the root, or from parent when given; a node
		/// with no children and each element child is checked when its Id is in visibleNodes.
		/// </summary>
		public void ApplyFilter(IIfcObject parent, List<ulong> visibleNodes) {
			IIfcObject p = parent;
			if (parent == null) {
				var tmp = IfcModelTree.Where(pr => pr.Id == RootId).ToList();
				if (tmp.Count == 1)
					p = tmp[0];
				else 
					return;
			}
			var nodes = IfcModelTree.Where(pr => pr.ParentId == p.Id).ToList();
			if (nodes.Count == 0)
				p.Checked = visibleNodes.Contains(p.Id);
			else {
				foreach (var node in nodes) {
					if (node.IsElement) 
						node.Checked = visibleNodes.Contains(node.Id);
					else 
						ApplyFilter(node, visibleNodes);
				}
				var checkedQty = nodes.Where(pr => pr.Checked == true).Count();
				// All children checked gives true; some checked or any indeterminate child gives
				// null; none gives false. Example: two of three walls visible leaves their
				// grouping node null.
				if (checkedQty == nodes.Count)
					p.Checked = true;
				else if (checkedQty > 0 || nodes.Where(pr => !pr.Checked.HasValue).Count() > 0)
					p.Checked = null;
				else
					p.Checked = false;
			}
		}

		#region INotificationClient Members

		/// <summary>
		/// Accepts every message without acting on it.
		/// </summary>
		public bool HandleNotification(INotificationMessage message) {
			return true;
		}
		#endregion
	}

	/// <summary>
	/// One row from GroupByType: an IFC type with its object count.
	/// </summary>
	public class IfcObjectType : IIfcObjectType {
		public string IfcType { get; set; }
        public int Count { get; set; }
        public int FilteredCount { get; set; }
        public bool IsSelected { get; set; }
	}

	public class IfcPropValues {
        public string IfcType { get; set; }
		public string PropertyName { get; set; }
		public List<object> PropertyValues { get; set; }

		public IfcPropValues() {
			PropertyValues = new List<object>();
		}
	}

	/// <summary>
	/// Key used while loading to record one (IFC type, parent Id) pair per grouping node.
	/// </summary>
	public class IfcTypeObject {
        public string IfcType { get; set; }
        public ulong ParentId { get; set; }
    }
}
