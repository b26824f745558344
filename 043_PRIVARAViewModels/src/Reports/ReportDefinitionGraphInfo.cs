/*
 * Describes one graph entry in a report definition, identified either by a graph name or by a slot
 * number, along with its one-based position in the report. A slot is stored zero-based and shown
 * one-based as "[Slot n]". DisplayName's setter turns user text back into a name or a slot through
 * ParseGraphNameNumber. Description and availability are worked out on each read by matching
 * DisplayName against ValidGraphsNamesList, and a non-blank name always takes precedence over a
 * slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.ViewModels.Reports
{
    public class ReportDefinitionGraphInfo : NotifiableDataViewModel
    {
        int _reportPosition = 0;

        string _graphName = string.Empty;
        int? _graphSlotNumber=null;
        bool _graphIsCurrentlyAvailable=false; //we need this to pick up when the graph that was not found is now found

        public ReportDefinitionGraphInfo(int position, List<string> validNames)
        {
            if (position <= 0) //by definition we want position 1+ and slot 0+
                position = 1;

            ReportPosition = position;
            // The slot defaults to the position made zero-based; for example, position 3 gives
            // slot 2.
            GraphSlotNumber = position - 1;
            ValidGraphsNamesList = validNames;
        }

        public int ReportPosition
        {
            get => _reportPosition;
            set
            {
                if (value<=0)
                    value = 1; //so position is 1 by definition
                
                _reportPosition = value;
                OnPropertyChanged(nameof(ReportPosition));
                OnPropertyChanged(nameof(ReportPositionString));
                
            }
        }
        public string ReportPositionString
            => $" {ReportPosition}";

        public int? GraphSlotNumber
        {
            get => _graphSlotNumber;
            set
            {
                _graphSlotNumber = value;
                OnPropertyChanged(nameof(GraphSlotNumber));
                OnPropertyChanged(nameof(DisplayName));
                OnPropertyChanged(nameof(Description));
            }
        }

        public string GraphName
        {
            get => _graphName;
            set
            {
                // Null is stored as empty, so the string checks elsewhere never see null.
                _graphName = value == null ? string.Empty : value;
                OnPropertyChanged(nameof(GraphName));
                OnPropertyChanged(nameof(DisplayName));
                OnPropertyChanged(nameof(Description));

               
            }
        }

        public string DisplayName
        {
            get
            {
                //this will evaluate to the same value in combo box
                return GetNameNumberString(forDisplay: true);
            }
            set
            {
                // For example, "[Slot 3]" parses to slot 3 with no name, storing GraphSlotNumber 2
                // and an empty GraphName, while "Revenue" parses to that name with no slot, which
                // clears the slot. A parsed slot of 0 or below is stored as slot 0.
                var parsedValue = ParseGraphNameNumber(value);

                if (parsedValue.GraphSlotNumber != null || !string.IsNullOrEmpty(parsedValue.GraphName))
                {
                    //we saw a change
                    if (parsedValue.GraphSlotNumber != null)
                    {
                        //IMPORTANT: Value is stored 1 less than display value - to store it has to match destination code eg 0 to 3 instead of 1 to 4
                        GraphSlotNumber = Math.Max(0, (int)parsedValue.GraphSlotNumber - 1);
                    }
                    else
                    {
                        GraphSlotNumber = parsedValue.GraphSlotNumber;
                    }
                    GraphName = parsedValue.GraphName;
                }
                else
                {
                    // Blank input changes nothing; raising DisplayName makes the bound control
                    // reread the current value and drop the text.
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        public List<string> ValidGraphsNamesList { get; }

        public string Description
        {
            get
            {
                string retVal = null;

                // Reading Description updates GraphIsCurrentlyAvailable and raises its change
                // event as a side effect.
                GraphIsCurrentlyAvailable = IsGraphCurrentlyAvailable();

                if (!string.IsNullOrWhiteSpace(GraphName))
                {
                    if (GraphIsCurrentlyAvailable)
                    {
                        retVal = "The '" + GraphName + "' graph will be added to the report.";
                    }
                    else
                    {
                        retVal += "The '" + GraphName + "' graph is currently not found on any case in the current database.";
                    }

                }
                else if (GraphSlotNumber != null)
                {
                    //IMPORTANT: Value stored is 1 less than display value - to store it has to match destination code eg 0 to 3 instead of 1 to 4
                    if (GraphIsCurrentlyAvailable)
                    {
                        retVal = string.Format($"The graph at slot number {(int)(GraphSlotNumber) + 1} will be added to the report.");
                    }
                    else
                    {
                        retVal += string.Format($"A graph at slot number {(int)(GraphSlotNumber) + 1} is currently not available on any case in the current database.");
                    }
                }

                 return retVal;
            }
        }

        public bool GraphIsCurrentlyAvailable
        {
            get => _graphIsCurrentlyAvailable;
            set
            {
                _graphIsCurrentlyAvailable = value;
                OnPropertyChanged(nameof(GraphIsCurrentlyAvailable));
            }
            
        }


        bool IsGraphCurrentlyAvailable()
        {
            var retVal = false;

            if (ValidGraphsNamesList == null || !ValidGraphsNamesList.Any())
                return retVal;

            if (string.IsNullOrWhiteSpace(GraphName) && GraphSlotNumber==null)
                return retVal;

            var displayName = DisplayName; //will give the slot name
            if (string.IsNullOrWhiteSpace(displayName))
                return retVal;

            // The match is exact and case-sensitive, so a slot entry only matches when the list
            // holds it in the one-based "[Slot n]" form that DisplayName returns.
            return ValidGraphsNamesList.Contains(displayName);

        }

        public string GetNameNumberString(bool forDisplay)
        {

            if (GraphSlotNumber == null && string.IsNullOrWhiteSpace(GraphName))
                _graphSlotNumber = Math.Max(0, _reportPosition-1); //position could be invalid (-1)


            if (!string.IsNullOrWhiteSpace(GraphName))
                return GraphName;

            if (GraphSlotNumber != null)
            {
                // forDisplay adds one; for example, stored slot 0 gives "[Slot 1]" for display and
                // "[Slot 0]" otherwise.
                return GetSlotNumberString(((int)GraphSlotNumber) + (forDisplay ? 1 : 0));
            }

            return string.Empty;
        }

        public  static string GetSlotNumberString(int number)
            => $"[Slot {number}]";


        public static (int? GraphSlotNumber, string GraphName) ParseGraphNameNumber(string nameNumber)
        {
            int? graphSlotNumber = null;
            string graphName = null;

            if (!string.IsNullOrWhiteSpace(nameNumber))
            {
                var parseString = nameNumber;
                if (parseString.StartsWith("[") && parseString.EndsWith("]"))
                    parseString = nameNumber.Replace("[", "").Replace("]", "");

                var valueToSearch = "Slot ";
                var slotIndex = parseString.IndexOf(valueToSearch, StringComparison.OrdinalIgnoreCase);
                if (slotIndex >= 0)
                {
                    // The first "Slot " found is removed without regard to case, wherever it sits,
                    // so "slot 4" and "[Slot 4]" both leave "4".
                    parseString = parseString.Remove(slotIndex, valueToSearch.Length);
                }
                int slotNo = 0;
                if (int.TryParse(parseString, out slotNo))
                    graphSlotNumber = slotNo;
                else
                    graphName = nameNumber; //it was a name
            }

            return (graphSlotNumber, graphName);
        }
    }
}
