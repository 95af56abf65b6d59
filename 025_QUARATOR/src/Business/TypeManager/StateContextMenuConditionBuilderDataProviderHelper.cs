/*
 * Supplies a condition builder for a state's context menu with data taken from that state.
 * Available variables are the base set plus each non-binary attribute of the state's type
 * declaration. Available objects are the base set plus two marker menus and the main menu of each
 * of the state's context menus. The tree being edited is the state's own context-menu condition
 * tree. The constructor limits the builder to one object.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager
{
	internal class StateContextMenuConditionBuilderDataProviderHelper : OperationConditionBuilderDataProviderHelper
	{
		private IState m_State;

		public StateContextMenuConditionBuilderDataProviderHelper(IState state)
		{
		    State = state;
		    MaxObjectCount = 1;
		}
		
		private IState State
		{
			get{return m_State;}
			set{m_State = value;}
		}
		
		protected override ICollection<IVariableDescription> VirtGetAvailableVariables()
		{
			ICollection<IVariableDescription> variables = base.VirtGetAvailableVariables();

			foreach (IAttribute attrDecl in State.TypeDeclaration.Attributes)
			{
			    if (attrDecl.IsBinary)
			        continue;
			        
            // An attribute with no group is put in a group named after its declaring type, and
            // that name is written onto the attribute object itself.
            if (String.IsNullOrEmpty(attrDecl.GroupName))
            { // не описанная группа - принадлежность классу
                (attrDecl as QUARATOR.TypeManager.RField).GroupName = attrDecl.TypeDeclaration.Name;
            }
				variables.Add(attrDecl);
			}

			return variables;
		}
		
		private static IBDObjectReference AutoMenu
		{
		    get 
		    {
		        // Each read builds a new object, so the automatic and empty markers are separate
		        // instances on every call.
		        return new QUARATOR.Common.RObject(-1, 0, "<Автоматическое>", true);
		    }
		}

		private static IBDObjectReference EmptyMenu
		{
		    get 
		    {
		        return new QUARATOR.Common.RObject(-2, 0, "<Пустое>", true);
		    }
		}

		protected override ICollection<IBDObjectReference> VirtGetAvailableObjects()
		{
			ICollection<IBDObjectReference> objects = base.VirtGetAvailableObjects();

			objects.Add(AutoMenu);
			objects.Add(EmptyMenu);
			// With no context menus, only the two marker entries are added after the base objects.
			if (State.StateContextMenues != null)
			{
			    foreach (IRObjectContextMenu cmd in State.StateContextMenues)
			    {
				    objects.Add(cmd.MainMenu);
				}
			}			
			
			return objects;
		}    
		
		protected override IConditionTree VirtGetConditionTree()
		{
		    return State.ContextMenuConditionTree;
		}
	}
}
