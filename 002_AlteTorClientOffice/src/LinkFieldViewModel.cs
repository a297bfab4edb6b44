/*
 * Wraps one WordLinkField for a WPF dialog: an update command pushes the edited field back through
 * ApplyChanges, and two lookup lists feed the render format and format switch pickers. The command
 * and both lists are built lazily on first read and then reused, so every binding sees the same
 * instance.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace AlteTor.Client.Office
{
    public class LinkFieldViewModel
    {
        public WordLinkField LinkField { get; set; }
        public LinkFieldViewModel(WordLinkField fld)
        {
            LinkField = fld;
        }

        ICommand updateCommand;

     

        public ICommand UpdateCommand
        {
            get
            {
                // Created on the first get only; later gets return the same DelegateCommand.
                if (updateCommand == null)
                    updateCommand = new DelegateCommand(OnUpdateExecuted);
                return updateCommand;
            }
        }

        private void OnUpdateExecuted()
        {
            // Pushes whatever the bound properties now hold into the linked field, with no checks
            // made here.
            LinkField.ApplyChanges();
        }

        // list of dialog elements
        List<String> renderFormats;
        public List<String> RenderFormats
        {
            get
            {
                // Filled on the first read only, so any change a caller makes to the returned list
                // persists.
                if (renderFormats == null)
                {
                    renderFormats = new List<string>();
                    renderFormats.Add("Picture");
                    renderFormats.Add("Bitmap");
                    renderFormats.Add("Rich Text");
                    renderFormats.Add("Text");
                    renderFormats.Add("HTML");
                    renderFormats.Add("Unicode Text");
                }
                return renderFormats;
            }
        }

        Dictionary<WordLinkField.wordFormatSwitch, String> formatSwitches;
        public Dictionary<WordLinkField.wordFormatSwitch, String> FormatSwitches
        {
            get
            {
                // Each of the four wordFormatSwitch values maps to its display text; Add throws on
                // a repeated key, so each value appears once.
                if (formatSwitches == null)
                {
                    formatSwitches = new Dictionary<WordLinkField.wordFormatSwitch, string>();
                    formatSwitches.Add(WordLinkField.wordFormatSwitch.wfsMaintainSource,"Maintain Source");
                    formatSwitches.Add(WordLinkField.wordFormatSwitch.wfsUseDestination,"Use Destination");
                    formatSwitches.Add(WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel,"Maintain Source - Excel Source");
                    formatSwitches.Add(WordLinkField.wordFormatSwitch.wfsUseDestinationIfExcel,"Use Destination - Excel Source");
                }
                return formatSwitches;
            }
        }
    }
}
