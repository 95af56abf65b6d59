/*
 * Exports a set of root objects, and everything an ROverloader gathers from them, as separate XML
 * texts. Run configures the shared ROverloader, subscribes to its ObjectAdded event and adds each
 * root. While objects are gathered, AddedObjectName and ItemsCount raise property changes that can
 * show progress. Reading Files then turns every collected ROverloaderItem into a
 * ComplexUpLoaderFile holding a file name and formatted XML. Items that fail are logged to the
 * environment protocol and left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUARATOR.Business;
using QUARATOR.Business.ClusterModelling;
using QUARATOR.Business.Core;
using QUARATOR.Business.Model.XML;
using QUARATOR.Business.Renderer;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Log;
using QUARATOR.Data;
using QUARATOR.HRM.DataModel.BusinessImpl2.EHR;
using QUARATOR.HRM.Other.Business.Core;
using QUARATOR.HRM.Other.BusinessImpl2.Business;


namespace QUARATOR.TypeManager.Overloader
{
		public class ComplexUpLoader : RBusinessObject
		{

				#region Properties

				private string _addedObjectName;
				public string AddedObjectName
				{
						get
						{
								return _addedObjectName;
						}
						set
						{
								_addedObjectName = value;
								RaisePropertyChanged(() => AddedObjectName);
						}
				}

				private int _itemsCount;
				public int ItemsCount
				{
						get
						{
								return _itemsCount;
						}
						set
						{
								_itemsCount = value;
								RaisePropertyChanged(() => ItemsCount);
						}
				}

				/// <summary>
				/// Created once per instance and marked New; Run fills it and Files reads it, so
				/// Files only has content after Run has added roots.
				/// </summary>
				private ROverloader _overloader = new ROverloader() { New = true };
				public ROverloader Overloader
				{
						get
						{
								return _overloader;
						}
				}

				#endregion

				#region Creation
				public ComplexUpLoader()
				{
				}

				/// <summary>
				/// A reference is used directly if it already implements IOverloadedObject;
				/// otherwise it is fetched from the business object factory by ID and TypeID. One
				/// that still cannot be obtained is logged and the loop moves on to the next
				/// reference.
				/// </summary>
				public void Run(IList<IBDObjectReference> rootItems, bool loadStandart)
				{
						New = true;
						Overloader.LoadStandart = loadStandart;
						Overloader.ObjectAdded += new EventHandler(_overloader_ObjectAdded);
						foreach (IBDObjectReference item in rootItems)
						{
								IOverloadedObject rootOperObj =item as IOverloadedObject;
								if (rootOperObj == null)
								{
										rootOperObj = RBusinessObjectFactory.Current.GetObject(item.ID, item.TypeID) as IOverloadedObject;
								}
								if (rootOperObj == null)
								{
										REnvironment.Current.Protocol.PutExceptionMessage(new Exception(string.Format("Не создан объект  ID={0}  TypeID={1} ", item.ID, item.TypeID)));
										continue;
								}
								AddedObjectName = rootOperObj.GetName();
								Overloader.AddObject(rootOperObj);
						}
				}

				/// <summary>
				/// The overloader raises this for each object it adds. The sender supplies the name
				/// when it implements IName, and the count is copied from the overloader.
				/// Exceptions are logged instead of rethrown, so they never reach the code that
				/// raised the event.
				/// </summary>
				private void _overloader_ObjectAdded(object sender, EventArgs e)
				{
						try
						{
								IName obj = sender as IName;
								if (obj != null)
								{
										AddedObjectName = obj.Name;
								}
								ItemsCount = Overloader.ItemsCount;
						}
						catch (Exception ex)
						{
								REnvironment.Current.Protocol.PutExceptionMessage(ex);
						}
				}

				#endregion

				#region MyRegion

				public List<ComplexUpLoaderFile> Files
				{
						get
						{
								ItemsCount = Overloader.ItemCollection.Count;
								List<ComplexUpLoaderFile> retCol = new List<ComplexUpLoaderFile>(Overloader.ItemCollection.Count);
								foreach (ROverloaderItem item in Overloader.ItemCollection)
								{
										try
										{
												AddedObjectName = item.ItemObjectName;
												string itemObjectName = item.ItemObjectName;
												// Items of type id 616 are named by their short name
												// instead of the full name.
												if (item.LoadedObjectTypeId == 616)
												{
														itemObjectName = item.ItemObjectShortName;
												}
												itemObjectName = FileHelper.GetCorrectFileName(itemObjectName);
												// The duplicate check runs after the name is made
												// file-safe, so two items whose sanitized names
												// match give one file: the first in ItemCollection
												// order wins.
												if (retCol.Exists(x => itemObjectName == x.Name))
												{
														continue;
												}
												ComplexUpLoaderFile file = new ComplexUpLoaderFile(){Name=itemObjectName};
												XmlDocument document = new XmlDocument();
												// The root element is the item's type name plus an
												// s, so a type named Account would sit under
												// <Accounts/>. The appended wrapper node carries the
												// item's MinimalDeep as its Deep attribute.
												string rootName = item.ItemObject.TypeID.GetTypeName(true) + "s";
												document.LoadXml("<" + rootName + "/>");
												XmlNode node = XMLHelper.AppendXmlWrapper(item.ItemObject, document.DocumentElement);
												XMLHelper.SetOrCreateAttr(node, "Deep", item.MinimalDeep.ToString());
												string errorString;
												file.Content = @"<?xml version=""1.0"" encoding=""utf-8""?>" + Environment.NewLine + XMLHelper.FormatXml(document.OuterXml, out errorString);
												retCol.Add(file);
										}
										catch (Exception ex)
										{
												REnvironment.Current.Protocol.PutExceptionMessage(ex);
										}
								}
								return retCol;
						}
				} 
				#endregion
		}

		public class ComplexUpLoaderFile
		{
				public string Name { get; internal set; }
				public string Content { get; internal set; }
		}
}
