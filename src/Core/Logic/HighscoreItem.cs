using System;
using VALLALIN.Core.Serialization;

namespace VALLALIN.Core.Logic
{
    /// <summary>
    /// Stellt ein Highscoreelement zur Verfügung.
    /// </summary>
    public class HighscoreItem 
    {
        /// <summary>
        /// Die HardwareID des Players.
        /// </summary>
        public string PlayerID;

        /// <summary>
        /// Der Name des Player.
        /// </summary>
        public string Name;

        /// <summary>
        /// Das Erreichungsdatum.
        /// </summary>
        public DateTime Date;

        /// <summary>
        /// Die Credits des Player.
        /// </summary>
        public int Credits;

        /// <summary>
        /// Schreibt das HighscoreItem in einen PersistentContainer.
        /// </summary>
        /// <param name="container"></param>
        public void SaveToPersistentContainer(PersistentContainer container)
        {
            container.AsString("PlayerID", PlayerID);
            container.AsString("Name", Name);
            container.AsDateTime("Date", Date);
            container.AsInteger("Credits", Credits);
        }

        /// <summary>
        /// Liest das HighscoreItem aus dem PersistentContainer.
        /// </summary>
        /// <param name="container"></param>
        public void LoadFromPersistentContainer(PersistentContainer container)
        {
            PlayerID = container.AsString("PlayerID");
            Name = container.AsString("Name");
            Date = container.AsDateTime("Date");
            Credits = container.AsInteger("Credits");
        }

        /// <summary>
        /// Erstellt ein Clone des HighscoreItems.
        /// </summary>
        /// <returns></returns>
        public HighscoreItem Clone()
        {
            // Member-wise copy; strings are immutable, so the copy shares no state that can
            // change.
            return new HighscoreItem
            {
                PlayerID = this.PlayerID,
                Name = this.Name,
                Date = this.Date,
                Credits = this.Credits
            };
        }        
    }
}
