using System.Collections.Generic;
using AlteTor.Wpf;


namespace AlteTor.Client.Office
{
    /// <summary>
    /// This is the view model of the master-detail arrangement that maps List Columns to 
    /// content or custom document properties as eceded by the template
    /// </summary>
    public class ListColumnMapping : PropertyChangedNotifier
    {
        public ListColumnMapping()
        {
            this.ColumnName = string.Empty;
            this.OriginalMapping = string.Empty; 
            this.Mapping = string.Empty;
        }
        public string ColumnName { get; set; }

        private string mapping= string.Empty;
        public string Mapping
        {
            get { return mapping; }
            set
            {
               
                if (mapping != value)
                {
                    mapping = value;
                    NotifyPropertyChanged("Mapping");
                }
            }
        }

        private string originalmapping = string.Empty;
        public string OriginalMapping
        {
            get { return originalmapping; }
            set
            {
                if (originalmapping != value)
                {
                    originalmapping = value;
                    NotifyPropertyChanged("OriginalMapping");
                }
            }
        }

        public string HasMapping { get; set; }





    }
}
