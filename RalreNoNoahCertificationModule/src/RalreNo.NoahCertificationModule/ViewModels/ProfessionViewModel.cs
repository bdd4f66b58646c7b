namespace RalreNo.NoahCertificationModule.ViewModels {
    using PelsaVan.ThirdPartyCertification;
    using Properties;

    /// <summary>Represents a model that represents a selectable specialization category of professionals.</summary>
    public class ProfessionViewModel : ViewModel {
        /// <summary>Indicates the option that will be displayed with the certification wizard.</summary>
        private readonly string _displayName;

        /// <summary>Indicates the specialization category of professionals.</summary>
        private readonly Profession _profession;

        /// <summary>Gets the option that will be displayed with the certification wizard.</summary>
        public string DisplayName { get { return _displayName; } }

        /// <summary>Gets the specialization category of professionals.</summary>
        public Profession Profession { get { return _profession; } }

        /// <summary>Instantiates a new instance of the <see cref="ProfessionViewModel"/> class.</summary>
        public ProfessionViewModel(Profession profession) {
            _profession = profession;
            // The resource key is built from the profession's string form, for example
            // "Label_Profession_" followed by that text. A profession with no matching resource
            // string gets a null display name.
            _displayName = Resources.ResourceManager.GetString($"Label_Profession_{profession.ToString()}");
        }
    }
}
