# Stand-in for the Airtable web API, which cannot be reached here: lists the records of the tables in a
# folder of JSON files (one file a table, named after it), in pages with an offset, as Airtable's
# list-records call does, on loopback. A request without the key is refused.
#
#   ruby stubs/airtable_server.rb PORT FOLDER KEY [PAGE_SIZE]
require 'json'
require 'socket'
require 'uri'

port, folder, key, page_size = ARGV[0].to_i, ARGV[1], ARGV[2], (ARGV[3] || 100).to_i
server = TCPServer.new('127.0.0.1', port)
$stdout.sync = true
puts "Airtable stand-in on http://127.0.0.1:#{port}/v0"

def reply(client, status, body)
  text = JSON.generate(body)
  client.write("HTTP/1.1 #{status}\r\nContent-Type: application/json\r\nContent-Length: #{text.bytesize}\r\nConnection: close\r\n\r\n#{text}")
end

loop do
  client = server.accept
  begin
    method, target = client.gets.to_s.split(' ')
    headers = {}
    while (line = client.gets) && line != "\r\n"
      name, value = line.split(':', 2)
      headers[name.downcase] = value.to_s.strip
    end
    uri = URI(target.to_s)
    parts = uri.path.split('/').map { |p| URI.decode_www_form_component(p) }
    query = URI.decode_www_form(uri.query.to_s).to_h
    file = File.join(folder, "#{parts[3]}.json")
    if headers['authorization'] != "Bearer #{key}"
      reply(client, '401 Unauthorized', error: { type: 'AUTHENTICATION_REQUIRED', message: 'Authentication required' })
    elsif method != 'GET' || parts[1] != 'v0' || parts.length != 4 || !File.file?(file)
      reply(client, '404 Not Found', error: 'NOT_FOUND')
    else
      records = JSON.parse(File.read(file))
      start = query['offset'].to_i
      page = { records: records[start, page_size] || [] }
      page[:offset] = (start + page_size).to_s if start + page_size < records.length
      reply(client, '200 OK', page)
    end
  rescue StandardError => e
    warn e.message
  ensure
    client.close
  end
end
