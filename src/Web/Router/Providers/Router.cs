/*
 * Maps the dbo.Routers, dbo.RouterModules and dbo.JumpableRouters tables for LINQ to SQL. Routers
 * form a tree through ParentId, and each router owns a set of module rows keyed by RouterId.
 * Setters raise PropertyChanging before and PropertyChanged after a change, which the LINQ to SQL
 * change tracker listens to. The EntitySet callbacks and the EntityRef setters keep both ends of
 * each association in step, so adding a child to a set also sets its parent reference and foreign
 * key.
 */
namespace Sparrow.Web.Router.Providers
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

    	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Routers")]
	public class Router : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared args object with an empty name is sent with every PropertyChanging, so that
		/// event never says which property is changing.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private string _Id;
		
		private string _ParentId;
		
		private string _Name;
		
		private int _Sequence;
		
		private string _RoutePath;
		
		private EntitySet<Router> _Routers;
		
		private EntitySet<RouterModule> _RouterModules;
		
		/// <summary>
		/// Parent router, the foreign-key side of the Router_Router association through ParentId.
		/// </summary>
		private EntityRef<Router> _Router1;

	
		public Router()
		{
			// Each set calls back into this router on add and remove, so the child's parent
			// reference, and with it its foreign key, follows the collection.
			this._Routers = new EntitySet<Router>(new Action<Router>(this.attach_Routers), new Action<Router>(this.detach_Routers));
			this._RouterModules = new EntitySet<RouterModule>(new Action<RouterModule>(this.attach_RouterModules), new Action<RouterModule>(this.detach_RouterModules));
			this._Router1 = default(EntityRef<Router>);
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// The equality check skips both notifications when the same value is assigned
				// again.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ParentId", DbType="VarChar(50)")]
		public string ParentId
		{
			get
			{
				return this._ParentId;
			}
			set
			{
				if ((this._ParentId != value))
				{
					// Once the parent entity is loaded or assigned, the key may only change
					// through Router1; writing ParentId directly then throws
					// ForeignKeyReferenceAlreadyHasValueException.
					if (this._Router1.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ParentId = value;
					this.SendPropertyChanged("ParentId");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Sequence", DbType="Int NOT NULL")]
		public int Sequence
		{
			get
			{
				return this._Sequence;
			}
			set
			{
				if ((this._Sequence != value))
				{
					this.SendPropertyChanging();
					this._Sequence = value;
					this.SendPropertyChanged("Sequence");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RoutePath", DbType="VarChar(50)")]
		public string RoutePath
		{
			get
			{
				return this._RoutePath;
			}
			set
			{
				if ((this._RoutePath != value))
				{
					this.SendPropertyChanging();
					this._RoutePath = value;
					this.SendPropertyChanged("RoutePath");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Router_Router", Storage="_Routers", ThisKey="Id", OtherKey="ParentId")]
		public EntitySet<Router> Routers
		{
			get
			{
				return this._Routers;
			}
			set
			{
				// Assign replaces the contents of the existing set instead of swapping the
				// instance, so the callbacks wired in the constructor stay in place.
				this._Routers.Assign(value);
			}
		}
		
    		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Router_RouterModule", Storage="_RouterModules", ThisKey="Id", OtherKey="RouterId")]
		public EntitySet<RouterModule> RouterModules
		{
			get
			{
				return this._RouterModules;
			}
			set
			{
				this._RouterModules.Assign(value);
			}
		}
		
    		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Router_Router", Storage="_Router1", ThisKey="ParentId", OtherKey="Id", IsForeignKey=true)]
		public Router Router1
		{
			get
			{
				return this._Router1.Entity;
			}
			set
			{
				Router previousValue = this._Router1.Entity;
				// Proceeds when the parent really changes, or when nothing was loaded or assigned
				// yet, so even a first assignment of null is recorded.
				if (((previousValue != value) 
							|| (this._Router1.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before removing from the old parent's set, so
						// detach_Routers, which sets Router1 to null again, finds no change and
						// does not recurse.
						this._Router1.Entity = null;
						previousValue.Routers.Remove(this);
					}
					// Set before adding to the new parent's set, so attach_Routers assigning
					// Router1 = this sees the same value and stops.
					this._Router1.Entity = value;
					if ((value != null))
					{
						value.Routers.Add(this);
						// The key is written to the field, bypassing the ParentId setter, which
						// would throw now that the reference holds a value.
						this._ParentId = value.Id;
					}
					else
					{
						this._ParentId = default(string);
					}
					this.SendPropertyChanged("Router1");
				}
			}
		}
		
    		public event PropertyChangingEventHandler PropertyChanging;
		
    		public event PropertyChangedEventHandler PropertyChanged;

		
    		/// <summary>
    		/// With no handler attached, changes go ahead without any notification.
    		/// </summary>
    		protected virtual void SendPropertyChanging() 
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
    		protected virtual void SendPropertyChanged(String propertyName) 
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Runs when a router is added to Routers: makes this router the child's parent, which also
		/// sets the child's ParentId to this Id.
		/// </summary>
		private void attach_Routers(Router entity)
		{
			this.SendPropertyChanging();
			entity.Router1 = this;
		}
		
		/// <summary>
		/// Runs on removal from Routers: clears the child's parent, which also sets its ParentId to
		/// null.
		/// </summary>
		private void detach_Routers(Router entity)
		{
			this.SendPropertyChanging();
			entity.Router1 = null;
		}
		
		/// <summary>
		/// Runs when a module is added to RouterModules; assigning its Router also sets its
		/// RouterId.
		/// </summary>
		private void attach_RouterModules(RouterModule entity)
		{
			this.SendPropertyChanging();
			entity.Router = this;
		}
		
		/// <summary>
		/// Clearing the module's Router also nulls its RouterId.
		/// </summary>
		private void detach_RouterModules(RouterModule entity)
		{
			this.SendPropertyChanging();
			entity.Router = null;
		}
	}
	
    	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RouterModules")]
	public class RouterModule : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		/// <summary>
		/// Part of the composite key together with RouterModuleName, and the foreign key to
		/// Router.Id.
		/// </summary>
		private string _RouterId;
		
		private string _RouterModuleName;
		
		private EntityRef<Router> _Router;

	
		public RouterModule()
		{
			this._Router = default(EntityRef<Router>);
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouterId", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string RouterId
		{
			get
			{
				return this._RouterId;
			}
			set
			{
				if ((this._RouterId != value))
				{
					// Same guard as Router.ParentId: after Router is loaded or assigned, RouterId
					// can only change through Router.
					if (this._Router.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._RouterId = value;
					this.SendPropertyChanged("RouterId");
				}
			}
		}
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RouterModuleName", DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string RouterModuleName
		{
			get
			{
				return this._RouterModuleName;
			}
			set
			{
				if ((this._RouterModuleName != value))
				{
					this.SendPropertyChanging();
					this._RouterModuleName = value;
					this.SendPropertyChanged("RouterModuleName");
				}
			}
		}
		
    		/// <summary>
    		/// DeleteOnNull makes LINQ to SQL delete a module whose Router is set to null when
    		/// changes are submitted.
    		/// </summary>
    		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Router_RouterModule", Storage="_Router", ThisKey="RouterId", OtherKey="Id", IsForeignKey=true, DeleteOnNull=true, DeleteRule="CASCADE")]
		public Router Router
		{
			get
			{
				return this._Router.Entity;
			}
			set
			{
				Router previousValue = this._Router.Entity;
				if (((previousValue != value) 
							|| (this._Router.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// Same ordering as Router.Router1: clearing before Remove and setting
						// before Add stop the set callbacks from re-entering this setter.
						this._Router.Entity = null;
						previousValue.RouterModules.Remove(this);
					}
					this._Router.Entity = value;
					if ((value != null))
					{
						value.RouterModules.Add(this);
						// Written to the field directly, since the RouterId setter throws once
						// Router holds a value.
						this._RouterId = value.Id;
					}
					else
					{
						this._RouterId = default(string);
					}
					this.SendPropertyChanged("Router");
				}
			}
		}
		
    		public event PropertyChangingEventHandler PropertyChanging;
		
    		public event PropertyChangedEventHandler PropertyChanged;

		
    		protected virtual void SendPropertyChanging() 
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
    		protected virtual void SendPropertyChanged(String propertyName) 
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
    	/// <summary>
    	/// A jump from one router to a target router for a module name; the three columns together
    	/// are the key.
    	/// </summary>
    	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.JumpableRouters")]
	public class JumpableRouter
	{
    		/// <summary>
    		/// This class raises no change events, so LINQ to SQL tracks it by comparing against
    		/// copies of its original values.
    		/// </summary>
    		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string RouterId { get; set; }
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string RouterModuleName { get; set; }
		
    		[global::System.Data.Linq.Mapping.ColumnAttribute(DbType="VarChar(50) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string TargetRouterId { get; set; }
	}
}
