namespace Qualatra.Infrastructure.ImagePrinting
{
    /// <summary> Constructeur de commande ESC/POS. </summary>
    public class EPSON : BaseCommandEmitter
    {
        /// <summary>
        /// Adds no behaviour of its own. All command building comes from BaseCommandEmitter.
        /// </summary>
        public EPSON()
        {
        }
    }
}
