/*
 * Command that parses its parameter's text as an integer and, only when parsing succeeds, asks the
 * ColumnsStore to switch to that layout number; non-numeric parameters do nothing.
 */
using SituationBoard.Stores;
using System;






namespace SituationBoard.Commands
{
    public class LoadLayout : CommandBase
    {
        private readonly ColumnsStore _columnstore;

        public LoadLayout(ColumnsStore columnStore)  //these are passed into static services layer
        {
            _columnstore = columnStore;  
        }
       
        
        public override void Execute(object? parameter)
        {
           if(Int32.TryParse(parameter!.ToString(), out int choice))  //nullability warning acknowledged
            {
                _columnstore.ChangeCurrentLayout(choice);
            }
        }
    }
}
