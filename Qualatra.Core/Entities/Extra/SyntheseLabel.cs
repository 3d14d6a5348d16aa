namespace Qualatra.Core.Entities.Extra
{
    /// <summary>
    /// Entry describing one synthese report; all values are strings and none is validated here.
    /// </summary>
    public class SyntheseLabel
    {
        #region Properties(6) - public

        /// <summary>
        /// ID Doc Type.
        /// </summary>
        public string Id { get; set; }

		/// <summary>
		/// Label of synthese.
		/// </summary>
        public string Label { get; set; }

		/// <summary>
		/// Description of synthese.
		/// </summary>
        public string Description { get; set; }

		/// <summary>
		/// File associated of synthese.
		/// </summary>
        public string Filename { get; set; }

		/// <summary>
		/// Type of synthese.
		/// </summary>
        public string Type { get; set; }

		/// <summary>
		/// The Group of synthese.
		/// </summary>
		public string Group { get; set; }

        #endregion Properties
    }
}
