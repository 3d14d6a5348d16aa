namespace Qualatra.Core.Entities.Extra
{
    /// <summary>
    /// One print template; Content and Detail are separate texts, and Target is a free string.
    /// </summary>
    public class PrintModel
    {
        #region Properties(6) - public

        /// <summary>
        /// Content of the model.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Full content with detail lines of the model.
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// Description of the model.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// ID of the model.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Target of the model.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Whether to use name with group attribute or simple name.
        /// </summary>
        public bool UseGrp { get; set; }

        #endregion Properties
    }

}
