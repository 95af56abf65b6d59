/*
 * Extends the common node text with a start-condition line. It writes the <Нет> placeholder when
 * ConditionText is null or empty. Subclasses that call base.GenerateTextTo get this line before
 * their own details.
 */
using System;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.TypicalActivity
{
	public abstract class RActivityNode : RActivityDiagramNode
	{
		#region Internal methods
		
		internal override void GenerateTextTo( StringBuilder strBuilder )
		{
			base.GenerateTextTo( strBuilder );
			strBuilder.Append( "  Условие запуска: " );
			String strConditions = ConditionText;
			if( String.IsNullOrEmpty( strConditions ) ) {
				strBuilder.Append( "<Нет>" );
			} else {
				strBuilder.Append( strConditions );
			}
			strBuilder.AppendLine( String.Empty );
		}
		
		#endregion
	}
}
