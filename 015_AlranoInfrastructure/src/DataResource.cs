using System;
using System.Windows;

namespace Alrano.Infrastructure
{
	public class DataResource : Freezable
	{
        #region Constructors

		///<summary>
		///This is the constructor for DataResource
		///</summary>	
		public DataResource()
		{
		}
        #endregion

        #region Dependency Props

		///<summary>
		///Gets BindingTargetProperty
		///</summary>	
		public static readonly DependencyProperty BindingTargetProperty = DependencyProperty.Register( "BindingTarget", typeof( object ), typeof( DataResource ) );
		
		///<summary>
		///Gets or sets BindingTarget
		///</summary>	
		public object BindingTarget
		{
			get
			{
				return ( Object ) GetValue( BindingTargetProperty );
			}
			set
			{
				SetValue( BindingTargetProperty, value );
			}
		}
        #endregion

		#region Protected Methods

		///<summary>
		///This is the CreateInstanceCore for DataResource
		///</summary>	
		protected override Freezable CreateInstanceCore()
		{
			// Freezable needs this factory for cloning. Using GetType() lets subclasses clone to
			// their own type, not to DataResource.
			return ( Freezable ) Activator.CreateInstance( GetType() );
		}

		///<summary>
		///This is the CloneCore for DataResource
		///</summary>	
		protected sealed override void CloneCore( Freezable sourceFreezable )
		{
			// The base call copies BindingTarget along with any other dependency property values.
			base.CloneCore( sourceFreezable );
		}

		#endregion
	}
}
