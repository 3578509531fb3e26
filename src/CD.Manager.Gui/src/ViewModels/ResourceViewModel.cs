namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using System.Collections.Generic;
    using Eldatix.CD.Deployment.Contract.Module;

    /// <summary>
    /// Resource settings view model abstraction.
    /// </summary>
    internal abstract class ResourceViewModel : ViewModelBase
    {
        /// <summary>
        /// Underlying resource.
        /// </summary>
        protected readonly Resource Resource;

        /// <summary>
        /// Kept in the view model itself, unlike the properties below, which live on Resource.
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// Validates the resource data.
        /// </summary>
        /// <returns>Collection of validation failures if any, empty collection otherwise.</returns>
        public abstract List<string> Validate();

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceViewModel" /> class.
        /// </summary>
        /// <param name="resource">Underlying resource.</param>
        protected ResourceViewModel(Resource resource)
        {
            // Resource is held by reference, so every setter below writes straight into it, and
            // other holders of the same Resource see the change.
            this.Resource = resource;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the view model is in indicates the undelying resource is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;
                    this.OnPropertyChanged(() => this.IsReadOnly);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of alias.
        /// </summary>
        /// <value>The name of alias.</value>
        public string Alias
        {
            get
            {
                return this.Resource.Alias;
            }

            set
            {
                // Each setter compares first, so PropertyChanged fires only when the wrapped value
                // actually changes.
                if (this.Resource.Alias != value)
                {
                    this.Resource.Alias = value;
                    this.OnPropertyChanged(() => this.Alias);
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of resource.
        /// </summary>
        public string Name
        {
            get
            {
                return this.Resource.Name;
            }

            set
            {
                if (this.Resource.Name != value)
                {
                    this.Resource.Name = value;
                    this.OnPropertyChanged(() => this.Name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the resource type.
        /// </summary>
        public string ResourceType
        {
            get
            {
                return this.Resource.ResourceType;
            }

            set
            {
                if (this.Resource.ResourceType != value)
                {
                    this.Resource.ResourceType = value;
                    this.OnPropertyChanged(() => this.ResourceType);
                }
            }
        }

        /// <summary>
        /// Gets or sets the connection string to resource.
        /// </summary>
        public virtual string ConnectionString
        {
            // SqlResourceViewModel overrides only the getter, so on that type an assignment still
            // stores into Resource.ConnectionString while reads are computed elsewhere.
            get
            {
                return this.Resource.ConnectionString;
            }

            set
            {
                if (this.Resource.ConnectionString != value)
                {
                    this.Resource.ConnectionString = value;
                    this.OnPropertyChanged(() => this.ConnectionString);
                }
            }
        }
    }
}
