/*
 * Extension methods that read one named entry from a `Dictionary<string, string>` and turn its
 * text into an enum value or a list of enum values with `Enum.Parse`. The dictionary indexer
 * throws `KeyNotFoundException` for a missing key, so every method here throws on a missing name
 * except `GetPropertySetID_Optional`, which checks first. `Enum.Parse` is case-sensitive here and
 * throws `ArgumentException` for text that matches no member. Only the `PropertyID` and
 * `PropertySetID` readers turn an empty string into `NONE` instead of parsing it.
 */
using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using Util = RALREVAN.Util;

//**********************************************************************
//**********************************************************************
namespace Game
{
    //**********************************************************************
    //**********************************************************************
    public static class Extensions_PropertiesDictionary
    {
        //**********************************************************************
        //**********************************************************************
        public static PersonType GetPersonType ( this Dictionary<string, string> properties, string strPropertyName )
        {
            // `Enum.Parse` also accepts a numeric string, so "2" yields whatever `PersonType` has
            // the value 2, even if no member is defined with it.
            return ( PersonType )Enum.Parse ( typeof ( PersonType ), properties [ strPropertyName ] );
        }

        //**********************************************************************
        //**********************************************************************
        public static List<int> GetCardFilterTypeList ( this Dictionary<string, string> properties, string strPropertyName, CardInventoryType eInventoryType )
        {
            // One entry per element of the property's string array, in the same order. The element
            // type is `int` so one list can hold values from three different filter enums.
            List<int> eFilterList = new List<int> ( );

            // The property text is split into names by `Util.Text.GetStringArray`; each resulting
            // name must match a member of the chosen filter enum or `Enum.Parse` throws.
            string [ ] ButtonsList = Util.Text.GetStringArray ( properties [ strPropertyName ] );
            foreach ( string filterType in ButtonsList )
            {
                int iCardType;
                // The inventory type picks which enum the names are parsed against. For example,
                // `Rent` with names `A,B` yields two `CardFilterType_Rent` values cast to `int`.
                // Any other inventory type adds 0 for every name without parsing, so the list
                // length still equals the number of names.
                switch ( eInventoryType )
                {
                    case CardInventoryType.Rent: iCardType = ( int )Enum.Parse ( typeof ( CardFilterType_Rent ), filterType ); break;
                    case CardInventoryType.Production: iCardType = ( int )Enum.Parse ( typeof ( CardFilterType_Production ), filterType ); break;
                    case CardInventoryType.Decorations: iCardType = ( int )Enum.Parse ( typeof ( CardFilterType_Decorations ), filterType ); break;
                    default: iCardType = 0; break;
                }

                eFilterList.Add ( iCardType );
            }

            return eFilterList;
        }

        //**********************************************************************
        //**********************************************************************
        public static CardInventoryType GetCardInventoryType ( this Dictionary<string, string> properties, string strPropertyName )
        {
            // Same rules as the other parsers: the key must exist and the text must name a
            // `CardInventoryType` member.
            return ( CardInventoryType )Enum.Parse ( typeof ( CardInventoryType ), properties [ strPropertyName ] );
        }

        //**********************************************************************
        //**********************************************************************
        public static PropertyID GetPropertyID ( this Dictionary<string, string> properties, string strPropertyName )
        {
            // check if there is valid information
            if ( properties [ strPropertyName ].Length > 0 )
            {
                // Any non-empty text goes to `Enum.Parse`, including text made only of spaces,
                // which `Enum.Parse` rejects.
                return ( PropertyID )Enum.Parse ( typeof ( PropertyID ),
                                                  properties [ strPropertyName ] );
            }

            // Reached only when the entry exists and is the empty string. A missing key has
            // already thrown at the indexer.
            return PropertyID.NONE;
        }

        //**********************************************************************
        //**********************************************************************
        public static PropertySetID GetPropertySetID ( this Dictionary<string, string> properties, string strPropertyName )
        {
            // check if there is valid information
            if ( properties [ strPropertyName ].Length > 0 )
            {
                // Same pattern as `GetPropertyID`: non-empty text must name a `PropertySetID`
                // member.
                return ( PropertySetID )Enum.Parse ( typeof ( PropertySetID ),
                                                     properties [ strPropertyName ] );
            }

            // An empty value maps to `NONE`.
            return PropertySetID.NONE;
        }

        //**********************************************************************
        //**********************************************************************
        public static PropertySetID GetPropertySetID_Optional ( this Dictionary<string, string> properties, string strPropertyName )
        {
            // Checking the key before touching the indexer is what makes a missing entry return
            // `NONE` instead of throwing.
            if ( !properties.ContainsKey ( strPropertyName ) )
            {
                return PropertySetID.NONE;
            }
            else
            {
                // A present but empty value also ends as `NONE` through `GetPropertySetID`;
                // present but unknown text still throws.
                return properties.GetPropertySetID ( strPropertyName );
            }
        }
    }
}
