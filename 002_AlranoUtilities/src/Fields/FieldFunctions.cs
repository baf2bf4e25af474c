using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Alrano.Utilities.ExtensionMethods;

/*************************************************//*!
\namespace Fields
\brief This file contains useful function for field elements.
\version 3.0
\date 01/14/2013
**********************************************/

namespace Alrano.Utilities.Fields
{
    /*************************************************//*!
    \class FieldFunctions
    \brief This class contains helper functions for searching, updating and combining fields.
    **********************************************/
    public static class FieldFunctions
    {
        /*************************************************//*!
        \fn GetField
        \brief Retreives the requested field within a collection of fields.
        \param fields A collection of fields
        \param fieldName The field name to retrieve.
        \retval Field The field found in the collection.
        \retval null The field was not found.
        **********************************************/
        public static Field GetField(this IEnumerable<Field> fields, string fieldName)
        {
            // Search is depth first, so a top-level field is checked before the subfields of the
            // fields that follow it, and the first match in that order wins.
            foreach (var field in fields)
            {
                if (field.Name == fieldName)
                {
                    return field; //return this field
                }

                //else we need to check the subfields for this field
                var res = GetField(field.Subfields, fieldName);
                // A null result from a subtree is not final, so the loop keeps going and checks
                // the remaining siblings.
                if (res != null)
                    return res; //only return if the subfields contain the target field.
                //else just keep searching through the input collection.
            }

            // Returns null for an empty collection and when nothing matches. Callers that use the
            // result without a check will fail here.
            return null; //target field does not live within these fields.
        }

        /*************************************************//*!
        \fn UpdateField
        \brief This method sets the bytes of a field identified by name.
        \param fields The collection of fields to search.
        \param fieldName The field to change.
        \param newValue The new bytes to apply to the field's Value member.
        **********************************************/
        public static void UpdateField(this IEnumerable<Field> fields, string fieldName, params byte[] newValue)
        {
            // GetField returns null for an unknown name, so the next line then throws
            // NullReferenceException.
            var targetField = GetField(fields, fieldName);
            targetField.SetBytesValues(newValue);
        }

        /*************************************************//*!
        \fn UpdateField
        \brief This method sets the bytes of a field identified by name.
        \param fields The collection of fields to search.
        \param fieldName The field to change.
        \param newValue The new bytes to apply to the field's Value member.
        **********************************************/
        public static void UpdateField(this IEnumerable<Field> fields, string fieldName, Int16 newValue)
        {
            var targetField = GetField(fields, fieldName);
            // BitConverter gives host-order bytes, which are little-endian on Windows. For
            // example, 0x1234 gives {0x34, 0x12}.
            var newVal = new List<byte>(BitConverter.GetBytes(newValue));
            // Reversing puts the high byte first, so 0x1234 is stored as {0x12, 0x34}.
            newVal.Reverse();
            targetField.SetBytesValues(newVal.ToArray());
        }

        /*************************************************//*!
        \fn UpdateField
        \brief This method sets the bytes of a field identified by name, but based on an external retrieval method.
        \param fields The collection of fields to search.
        \param fieldName The field to change.
        \param retrieveValueExternallyMethod The external method to retrieve the new bytes.
        \param retrieveValueImmediately Whether or not to execute the method now.
        **********************************************/
        public static void UpdateField(this IEnumerable<Field> fields, string fieldName,
            Func<ObservableCollection<byte>> retrieveValueExternallyMethod, bool retrieveValueImmediately)
        {
            var targetField = GetField(fields, fieldName);
            // The delegate is stored even when it is not run now, so the field can fetch its value
            // later.
            targetField.RetrieveValueExternallyMethod = retrieveValueExternallyMethod;

            // The returned collection is discarded here. Any effect on the field must come from
            // the delegate itself.
            if (retrieveValueImmediately)
                targetField.RetrieveValueExternallyMethod();
        }

        /*************************************************//*!
        \fn Find
        \brief This method will search a collection for an element matching the lambda expression.
        \param listOfFields The list to search through.
        \param name The field name to search for.
        \retval null If not found, this method will return null.
        \retval ReferenceType If matching element is found.
        **********************************************/
        public static Field Find(this ObservableCollection<Field> listOfFields, string name)
        {
            return listOfFields.Find(i => i.Name == name);
        }

        /*************************************************//*!
        \fn GetExcept
        \brief This method will return an IEnumerable with the given fields removed.
        \param source The source list that contains Field types.
        \param excludedFieldName The field name to exclude.
        \retval IEnumerable<Field> All elements except the one specified by the lambda expression.
        **********************************************/
        public static IEnumerable<Field> GetExcept(this IEnumerable<Field> source, string excludedFieldName)
        {
            return source.GetExcept(new Collection<string>() { excludedFieldName });
        }

        /*************************************************//*!
        \fn GetExcept
        \brief This method will return an IEnumerable with the given fields removed.
        \param source The source list that contains Field types.
        \param excludedFieldNames The collection of field names to exclude.
        **********************************************/
        public static IEnumerable<Field> GetExcept(this IEnumerable<Field> source, Collection<string> excludedFieldNames)
        {
            // Placeholder fields that carry only a name, so the name-based comparer can match them
            // against the source.
            var excludedFields = excludedFieldNames.Select(name => new Field { Name = name });
            // Except compares by Name only. It also drops duplicate names from the result, because
            // Except returns a distinct set.
            return source.Except(excludedFields, new EqualityComparer<Field>((k, l) => k.Name == l.Name));
        }

        /*************************************************//*!
        \fn CumulativeBytes
        \brief Generates a cumulative byte collection.
        \param listOfFields The target object.
        \retval ObservableCollection<byte> A cumulative collection.
        **********************************************/
        public static ObservableCollection<byte> CumulativeBytes(this ObservableCollection<Field> listOfFields)
        {
            var result = new List<byte>();
            // Fields are joined in collection order using each field's BytesTrueEndian, so
            // changing the field order changes the byte layout.
            listOfFields.ForEach(i => result.AddRange(i.BytesTrueEndian));
            return new ObservableCollection<byte>(result);
        }

        /*************************************************//*!
        \fn CumulativeBytes
        \brief Generates a cumulative byte collection.
        \param listOfRecords The target object.
        \retval ObservableCollection<byte> A cumulative collection.
        **********************************************/
        public static ObservableCollection<byte> CumulativeBytes(this ObservableCollection<Record> listOfRecords)
        {
            var result = new List<byte>();
            // Records are flattened in order, each record contributing its fields' bytes back to
            // back.
            listOfRecords.ForEach(i => result.AddRange(CumulativeBytes(i.Fields)));
            return new ObservableCollection<byte>(result);
        }

        /*************************************************//*!
        \fn CumulativeBytes
        \brief Generates a cumulative byte collection.
        \param nestedRecords The target object.
        \retval ObservableCollection<byte> A cumulative collection.
        **********************************************/
        public static ObservableCollection<byte> CumulativeBytes(this ObservableCollection<ObservableCollection<Record>> nestedRecords)
        {
            var result = new List<byte>();
            // Nested record lists are flattened outer list first, then inner list, with no
            // separators between them.
            nestedRecords.ForEach(i => result.AddRange(CumulativeBytes(i)));
            return new ObservableCollection<byte>(result);
        }
    }
}
