/*
 * Pairs a pointer stroke with an integer size.
 */
using System.Windows.Ink;

namespace DaldeZa.Dto
{
    class PointerHistoryDto
    {
        public Stroke stroke;
        public int size;
    }
}
