/*
 * As a List subclass, matching resellers arrive as a plain array.
 */
using System.Collections.Generic;

namespace Fennedor.Client;

public class SearchResellerResponse : List<ResellerInfo>
{
}
